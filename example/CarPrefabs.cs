using EngineHost;
using UnityEngine;
using ZENVEFEN;

/// <summary>
/// The prefabs that the customer queue's cars are built from, as the game's assets held them: the
/// car, every part and wheel that the CarDatabase names, the caps, the customer's body, head, face
/// parts and controllers. Missing art stays blank; only the objects the code looks up are made.
/// </summary>
public static class CarPrefabs
{
	/// <summary>
	/// CarParts/Car: the Car with BaseLine (collider) / frame / Group / BackWheel|FrontWheel
	/// (the wheel spots), BaseLine/DirtGroup (the wash area's collider) and Shadow; the foam
	/// particle system it adds; each part prefab named in the CarDatabase
	/// (CarParts/Fronts|Middles|Backs/&lt;name&gt;: CarPart, CarPartHelper, collider, a "Fuel"
	/// spot on backs) and wheel (CarParts/Wheels/&lt;name&gt;: Wheel, sphere collider,
	/// Rubber1); the fuel and socket caps (Opened/Closed).
	/// </summary>
	public static void RegisterCarPrefabs()
	{
		GameObject car = Host.NewPrefab("CarParts/Car", "Car");
		GameObject baseLine = Child(car, "BaseLine");
		AddBox(baseLine, new Vector3(500, 150, 10));
		GameObject frame = Child(baseLine, "frame");
		GameObject group = Child(frame, "Group");
		Child(group, "BackWheel", new Vector3(-170, -60, 0));
		Child(group, "FrontWheel", new Vector3(170, -60, 0));
		AddBox(Child(baseLine, "DirtGroup"), new Vector3(500, 200, 10));
		Child(car, "Shadow");
		car.AddComponent<Car>();

		Host.NewPrefab("Wash/Particle/FoamParticleSystem").AddComponent<ParticleSystem>();

		CarDatabase database = (CarDatabase)Resources.Load(GameController.CAR_DATABASE_PATH, typeof(CarDatabase));
		foreach (string carName in database.ListCarNames())
		{
			CarData data = database.GetCarData(carName);
			RegisterCarPart("Fronts", data.frontPrefab, new Vector3(150, 20, 0));
			RegisterCarPart("Middles", data.middlePrefab, new Vector3(0, 40, 0));
			RegisterCarPart("Backs", data.backPrefab, new Vector3(-150, 20, 0));
			RegisterWheel(data.frontWheelPrefab);
			RegisterWheel(data.backWheelPrefab);
		}

		foreach (string cap in new[] { "CarParts/FuelCap", "CarParts/SocketCap" })
		{
			GameObject capPrefab = Host.NewPrefab(cap);
			Child(capPrefab, "Opened");
			Child(capPrefab, "Closed");
			capPrefab.AddComponent<FuelCap>();
		}
	}

	private static void RegisterCarPart(string folder, string name, Vector3 positionOnCar)
	{
		if (name == null || name == "None")
		{
			return;
		}
		GameObject part = Host.NewPrefab("CarParts/" + folder + "/" + name);
		part.transform.localPosition = positionOnCar;
		if (folder == "Backs")
		{
			Child(part, "Fuel", new Vector3(-80, 30, 0));
		}
		AddBox(part, new Vector3(180, 120, 10));
		part.AddComponent<CarPartHelper>().bodyRageSplines = new RageSpline[0];
		part.AddComponent<CarPart>();
	}

	private static void RegisterWheel(string name)
	{
		GameObject wheel = Host.NewPrefab("CarParts/Wheels/" + name);
		Child(wheel, "Rubber1");
		wheel.AddComponent<SphereCollider>().radius = 40;
		wheel.AddComponent<Wheel>();
	}

	/// <summary>
	/// The customer's parts: Customer/Body (hands with arm, hand, finger and thumb joints,
	/// legs, Cloth/BasicT-Shirt and BasicSkirt), Customer/Head (FaceGroup), every face part
	/// that the CustomerDatabase names (eyes with EyeGroupL|R / x1 / PupilL|R, eyebrows with
	/// EyeBrowL|R), and Customer/_Controllers: the rig of constraints that the
	/// CustomerControllerHelper lists, with the ControllerMain Animation and its reaction
	/// clips.
	/// </summary>
	public static void RegisterCustomerPrefabs()
	{
		GameObject body = Host.NewPrefab("Customer/Body");
		foreach (string side in new[] { "L", "R" })
		{
			GameObject hand = Child(body, "Hand" + side);
			GameObject joint = Child(hand, "UpperArm" + side + "/LowerArm" + side + "/Hand" + side);
			string fingers = side == "L" ? "Q4" : "Q14";
			for (int i = 1; i <= 3; i++)
			{
				Child(joint, fingers + "/Finger" + i + side);
			}
			Child(joint, "Thumb" + side);
			Child(body, "Leg" + side + "/LowerLeg" + side);
		}
		Child(body, "Cloth/BasicT-Shirt");
		Child(body, "Cloth/BasicSkirt");

		Child(Host.NewPrefab("Customer/Head"), "FaceGroup");

		CustomerDatabase database = (CustomerDatabase)Resources.Load(GameController.CUSTOMER_DATABASE_PATH, typeof(CustomerDatabase));
		for (int i = 0; i < database.GetNrofCustomers(); i++)
		{
			CustomerData data = database.GetCustomerData(i);
			GameObject eyes = Host.NewPrefab("Customer/Eyes/" + data.eyesPrefab);
			Child(eyes, "EyeGroupL/x1/PupilL");
			Child(eyes, "EyeGroupR/x1/PupilR");
			GameObject eyeBrows = Host.NewPrefab("Customer/EyeBrow/" + data.eyeBrowsPrefab);
			Child(eyeBrows, "EyeBrowL");
			Child(eyeBrows, "EyeBrowR");
			Host.NewPrefab("Customer/HeadAccessories/" + data.headAccessoriesPrefab);
			Host.NewPrefab("Customer/Mouth/" + data.mouthPrefab);
			Host.NewPrefab("Customer/Nose/" + data.nosePrefab);
			OptionalPrefab("Customer/EarRings/", data.earRingsPrefab);
			OptionalPrefab("Customer/Glasses/", data.glassesPrefab);
			OptionalPrefab("Customer/NeckAccessories/", data.neckAccessoriesPrefab);
		}

		GameObject controllers = Host.NewPrefab("Customer/_Controllers");
		GameObject controllerMain = Child(controllers, "ControllerMain");
		Animation animation = controllerMain.AddComponent<Animation>();
		foreach (string clip in new[] { "Happy01", "Happy02", "Angry01", "Fright01", "Suprised01", "Complain01" })
		{
			Host.AddAnimationClip(animation, clip, 1f);
		}
		CustomerControllerHelper helper = controllers.AddComponent<CustomerControllerHelper>();
		// One constraint object per follower field of the helper.
		foreach (System.Reflection.FieldInfo field in typeof(CustomerControllerHelper).GetFields())
		{
			if (field.FieldType == typeof(RageConstraint))
			{
				GameObject constraintObject = field.Name == "main" ? controllerMain : Child(controllerMain, "Controller_" + field.Name);
				field.SetValue(helper, constraintObject.AddComponent<RageConstraint>());
			}
		}
	}

	private static void OptionalPrefab(string folder, string name)
	{
		if (name != null && name != "None")
		{
			Host.NewPrefab(folder + name);
		}
	}

	/// <summary>
	/// Creates the child (or the chain of children for a path "A/B/C", reusing existing ones)
	/// under parent; the last one gets the local position. Works for prefabs and scene objects.
	/// </summary>
	public static GameObject Child(GameObject parent, string path, Vector3 localPosition = default(Vector3))
	{
		Transform current = parent.transform;
		foreach (string name in path.Split('/'))
		{
			Transform next = current.Find(name);
			if (next == null)
			{
				GameObject child = new GameObject(name);
				child.transform.parent = current;
				child.transform.localPosition = Vector3.zero;
				next = child.transform;
			}
			current = next;
		}
		current.localPosition = localPosition;
		return current.gameObject;
	}

	public static BoxCollider AddBox(GameObject target, Vector3 size)
	{
		BoxCollider box = target.AddComponent<BoxCollider>();
		box.size = size;
		return box;
	}
}
