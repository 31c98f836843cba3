using System.Collections.Generic;
using System.Linq;
using EngineHost;
using UnityEngine;
using Xunit;
using ZENVEFEN;

namespace Game.Tests
{
	/// <summary>
	/// Job "customer cycle": a queued car is let in, tells its issues, they are fixed, the
	/// customer is let out and pays in hearts, and the line is refilled.
	/// </summary>
	public class CustomerCycleTests : GameTest
	{
		private readonly List<GameEvent> gameEvents = new List<GameEvent>();
		private readonly List<string> reactions = new List<string>();

		private Garage StartGarage()
		{
			Garage garage = Scaffold.LoadGarage();
			GameController.onGameEvent += e => gameEvents.Add(e);
			GameController.onCustomerReactionEvent += (r, d) => reactions.Add("customer " + r);
			GameController.onCharacterReactionEvent += (r, d) => reactions.Add("character " + r);
			return garage;
		}

		private static Car[] WaitingCars(Garage garage)
		{
			return garage.customerQueue.positions.SelectMany(slot => slot.GetComponentsInChildren<Car>()).ToArray();
		}

		private static IssueBubble[] Bubbles(Car car)
		{
			return car.GetComponentsInChildren<IssueBubble>();
		}

		[Fact]
		public void ACustomerIsLetInHasItsIssuesFixedAndPaysOnTheWayOut()
		{
			Garage garage = StartGarage();

			// The line is full: one car per slot, each with a customer in its frame.
			Car[] waiting = WaitingCars(garage);
			Assert.Equal(3, waiting.Length);
			Assert.All(waiting, c => Assert.NotNull(c.frame.GetComponentInChildren<Customer>()));
			Car first = garage.customerQueue.positions[0].GetComponentInChildren<Car>();

			// The entrance handle is dragged up and let go: the first car drives in, and the
			// door, still opening when the car is in, closes.
			Vector3 doorDown = garage.entranceDoor.transform.localPosition;
			Car car = Scaffold.LetCustomerIn(garage);
			Assert.Same(first, car);
			Assert.InRange(Vector3.Distance(doorDown, garage.entranceDoor.transform.localPosition), 0f, 0.2f);
			Assert.Same(car.GetComponentInChildren<Customer>(), Settings.currentCustomer);
			Assert.Equal(new Vector3(0, -125, 0), car.transform.position);
			Assert.Equal(new[] { GameEvent.StartedUninterruptableRoutine, GameEvent.CarEnteredGarage, GameEvent.EndedUninterruptableRoutine }, gameEvents);
			List<Issue> issues = IssueManager.GetFullIssuesList();
			Assert.NotEmpty(issues);
			IssueBubble[] bubbles = Bubbles(car);
			Assert.NotEmpty(bubbles);
			Assert.All(bubbles, b => Assert.Equal(Vector3.one, b.transform.localScale));

			// A tap on a bubble goes to the scene that fixes its issue.
			IssueBubble toTap = bubbles.FirstOrDefault(b => b.issue != MajorIssueType.EngineRoomTroubles);
			if (toTap != null)
			{
				Host.Tap(Scaffold.ScreenOf(toTap.gameObject));
				Host.Run(3f);
				Assert.Equal(IssueManager.GetSceneForIssue(toTap.issue), SceneManager.GetCurrentSceneName());
			}

			// Every issue is reported fixed: each bubble turns green, the customer and the
			// character are happy, and the navigator points at the way out.
			reactions.Clear();
			foreach (Issue issue in issues.ToArray())
			{
				IssueManager.ReportIssueFixed(issue.type, Vector3.zero);
			}
			Assert.True(IssueManager.AllIssuesFixed());
			Color green = Database.paletteDatabase.GetPaletteData("IssueBubbleGreen").colors[0];
			Assert.All(bubbles, b =>
			{
				Assert.True(b.problemSolved);
				Assert.Equal(green, b.transform.Find("Bubbla/BubbleSplineBody").GetComponent<RageSpline>().fillColor1);
			});
			Assert.Contains("customer Happy", reactions);
			Assert.Contains("character Happy", reactions);
			GameObject outButton = garage.navigatorMenu.transform.Find("Icons/Button7").gameObject;
			Host.Run(2.6f);
			Assert.NotNull(outButton.GetComponent<iTween>());

			// At the exit the handle is pulled: the customer pays 15 hearts per fixed issue, the
			// car leaves and a new one joins the line.
			Scaffold.GoToScene(garage, SceneManager.EXIT_SCENE);
			int hearts = Database.bonusKatalogData.GetHearts();
			gameEvents.Clear();
			Scaffold.DragUp(GameObject.Find("ExitDoorHandle"), 200);
			Host.Run(14f);

			int paid = 15 * bubbles.Length;
			Assert.Equal(hearts + paid, Database.bonusKatalogData.GetHearts());
			// The till's payment and reset keys are the editor's only.
			Host.SetKey(KeyCode.Return, true);
			Host.SetKey(KeyCode.Space, true);
			Host.Step();
			Host.SetKey(KeyCode.Return, false);
			Host.SetKey(KeyCode.Space, false);
			Host.Run(4f);
			Assert.Equal(hearts + paid, Database.bonusKatalogData.GetHearts());
			TextMesh ones = GameObject.Find("Heartometer").transform.Find("Numbers/nr5").GetComponent<TextMesh>();
			Assert.Equal(((hearts + paid) % 10).ToString(), ones.text);
			Assert.True(car == null);
			Assert.Null(Settings.currentCar);
			Assert.Equal(3, WaitingCars(garage).Length);
			Assert.Equal(new[] { GameEvent.StartedUninterruptableRoutine, GameEvent.CustomerExited, GameEvent.EndedUninterruptableRoutine }, gameEvents);

			// The hearts were saved: the next run starts with them.
			Restart();
			Resources.Load(GameController.BONUS_KATALOG_DATA_PATH, typeof(BonusKatalogData));
			Assert.Equal(hearts + paid, Database.bonusKatalogData.GetHearts());
		}
	}
}

namespace Game.Tests
{
	/// <summary>
	/// The rules the customer cycle rests on.
	/// </summary>
	public class CustomerCycleRuleTests : GameTest
	{
		private static Car[] WaitingCars(Garage garage)
		{
			return garage.customerQueue.positions.SelectMany(slot => slot.GetComponentsInChildren<Car>()).ToArray();
		}

		/// <summary>
		/// On a first run, hearts paid at the till (Payment adds them one by one through
		/// SetHearts) are kept when the catalogue is first read, as it is when a new queue car
		/// wants an add-on, and the next run starts with them.
		/// </summary>
		[Fact]
		public void HeartsPaidOnAFirstRunAreKeptWhenTheCatalogueIsFirstRead()
		{
			Resources.Load(GameController.BONUS_KATALOG_DATA_PATH, typeof(BonusKatalogData));
			int hearts = Database.bonusKatalogData.GetHearts();
			for (int i = 0; i < 15; i++)
			{
				Database.bonusKatalogData.SetHearts(Database.bonusKatalogData.GetHearts() + 1);
			}

			Database.bonusKatalogData.GetRandomOwnedAddonName();
			Assert.Equal(hearts + 15, Database.bonusKatalogData.GetHearts());

			Restart();
			Resources.Load(GameController.BONUS_KATALOG_DATA_PATH, typeof(BonusKatalogData));
			Database.bonusKatalogData.GetRandomOwnedAddonName();
			Assert.Equal(hearts + 15, Database.bonusKatalogData.GetHearts());
		}

		/// <summary>
		/// Customers come in the cars that are not custom cars, whatever the number of custom
		/// cars in the database.
		/// </summary>
		[Fact]
		public void CustomersComeInTheOtherCarsWhateverTheNumberOfCustomCars()
		{
			CarDatabase cars = (CarDatabase)Resources.Load(GameController.CAR_DATABASE_PATH, typeof(CarDatabase));
			CarData fifth = new CarData();
			fifth.name = "CustomCar5";
			cars.AddCarData(fifth);

			Assert.Equal(5, cars.GetCustomCarData().Length);
			for (int i = 0; i < 30; i++)
			{
				Assert.False(cars.GetRandomCarData().name.StartsWith("Custom"));
			}
		}

		/// <summary>A car's bounds are read with its colliders on for the moment only.</summary>
		[Fact]
		public void ReadingACarPartsBoundsLeavesTheCarsCollidersOff()
		{
			Garage garage = Scaffold.LoadGarage();
			Car car = Scaffold.LetCustomerIn(garage);

			Assert.NotEqual(0f, car.GetBounds(CarPartType.Middle).size.x);

			Assert.False(car.GetCarPart(CarPartType.Middle).collider.enabled);
		}

		/// <summary>
		/// A car's engine decides its cap and its fuel issue: a petrol car has a fuel cap and, when
		/// out of power, LowOnGas (a low tank); an electric car a socket cap and LowCharge (an empty
		/// battery). Every issue belongs to the scene that its bubble leads to. A new car joining
		/// the line leaves the cap of the car in the garage as it was.
		/// </summary>
		[Fact]
		public void ACarsEngineDecidesItsCapAndFuelIssueAndOtherCarsLeaveItAlone()
		{
			Garage garage = Scaffold.LoadGarage();
			Car inGarage = Scaffold.LetCustomerIn(garage);
			Vector3 unused;
			bool hadFuelCap = inGarage.GetFuelCapPosition(out unused);
			bool hadSocketCap = inGarage.GetElectricChargerPlugPosition(out unused);
			Assert.NotEqual(hadFuelCap, hadSocketCap);

			// New cars join the line until one has the other engine type.
			Transform lastSlot = garage.customerQueue.positions[garage.customerQueue.positions.Length - 1];
			EngineType garageEngine = inGarage.carEngine.GetEngineType();
			int joined = 0;
			do
			{
				garage.customerQueue.EnqueueNewCar();
				joined++;
			}
			while (joined < 30 && lastSlot.GetComponentsInChildren<Car>().Last().carEngine.GetEngineType() == garageEngine);
			Host.Frames(1);
			Assert.Equal(hadFuelCap, inGarage.GetFuelCapPosition(out unused));
			Assert.Equal(hadSocketCap, inGarage.GetElectricChargerPlugPosition(out unused));

			foreach (Car car in WaitingCars(garage).Concat(new[] { inGarage }))
			{
				bool petrol = car.carEngine.GetEngineType() != EngineType.Electric;
				Assert.Equal(petrol, car.GetFuelCapPosition(out unused));
				Assert.Equal(!petrol, car.GetElectricChargerPlugPosition(out unused));

				// The car's issues, as the garage reads them when it drives in.
				car.UpdateIssueManager();
				List<Issue> issues = IssueManager.GetFullIssuesList();
				Assert.DoesNotContain(issues, i => i.type == (petrol ? IssueType.LowCharge : IssueType.LowOnGas));
				if (issues.Any(i => i.type == IssueType.LowOnGas))
				{
					Assert.Equal(0.2f, car.GetAmountOfGasInTank());
				}
				if (issues.Any(i => i.type == IssueType.LowCharge))
				{
					Assert.Equal(0f, car.GetBatteryCharge());
				}
			}
		}
	}
}
