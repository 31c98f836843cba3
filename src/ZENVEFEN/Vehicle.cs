using UnityEngine;

namespace ZENVEFEN
{
	/// <summary>
	/// Base vehicle with empty virtual hooks that subclasses override.
	/// </summary>
	public class Vehicle : MonoBehaviour
    {
		public virtual void AssembleRandomVehicle() { }
		public virtual void LockParts(bool _lock) { }
		public virtual void LockWheels(bool _lock) { }
	}
}
