using UnityEngine;

/// <summary>
/// A Vector3 as a plain serializable class, for saved data such as CarAddOnData.
/// </summary>
[System.Serializable]
public class SerializableVector3
{
	public float x;
	public float y;
	public float z;

	public SerializableVector3()
	{
	}

	public SerializableVector3(Vector3 v)
	{
		x = v.x;
		y = v.y;
		z = v.z;
	}

	public Vector3 ConvertToVector3()
	{
		return new Vector3(x, y, z);
	}
}

/// <summary>
/// A Quaternion as a plain serializable class, for saved data such as CarAddOnData.
/// </summary>
[System.Serializable]
public class SerializableQuaternion
{
	public float x;
	public float y;
	public float z;
	public float w;

	public SerializableQuaternion()
	{
	}

	public SerializableQuaternion(Quaternion q)
	{
		x = q.x;
		y = q.y;
		z = q.z;
		w = q.w;
	}

	public Quaternion ConvertToQuaternion()
	{
		return new Quaternion(x, y, z, w);
	}
}
