/*
 * Holds static fields that give every part of the game one shared reference to its main objects
 * and option flags. Nothing here assigns the reference fields, so each stays null until other code
 * sets it.
 */
using UnityEngine;

namespace ZENVEFEN{
	/// <summary>
	/// Settings.
	/// A convenienc class so that that common components are referenced in one place only.
	/// </summary>
	public class Settings{

		public static bool IS_LOW_END_SYSTEM = false;

		public static bool allowMusic = true;
		public static bool allowOffroad = true;

		public static Character character;
		
		public static GameController gameController;
		
		public static SceneManager sceneManager;
		
		public static SoundManager soundManager;

		public static AnimationCurves animationCurves;
		
		public static Car currentCar;

		public static Car waitingCar;
		
		public static CustomerQueue customerQueue;
		
		public static Customer currentCustomer;
		
		public static NavigatorMenu navigatorMenu;
		
		public static CustomerFactory customerFactory;

		public static VehicleFactory vehicleFactory;

		public static Payment payment;
		
		public static Camera mainCamera;
	}
}
