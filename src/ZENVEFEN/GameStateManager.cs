/*
 * A persistent singleton that moves the game between its states: main menu, garage, backyard, race
 * track menu, three race tracks and credits. SwitchToState records where the backyard and race
 * menu were entered from, then starts a coroutine that fades out, calls SwitchState, waits for any
 * async scene load behind a loading circle, unloads unused assets and fades back in. SwitchState
 * runs the End method for the current state, shifts the current, previous and next states, then
 * runs the Start method for the new one. End methods read nextState to choose between hiding and
 * destroying content, and low-end systems destroy more.
 */
using System.Collections;
using UnityEngine;

namespace ZENVEFEN {
    public class GameStateManager : MonoBehaviour {
        private void Start() {
            // Keeps the object alive across scene loads; Instance does the same for the object it
            // creates.
            DontDestroyOnLoad(gameObject);
        }

        private static GameStateManager reference = null;

        public static GameStateManager Instance {
            get {
                // Creates the manager on first access and infers the starting state from the
                // loaded scene: "MainMenu" gives MainMenu, "Game" or "GameLowEnd" gives Garage,
                // and any other scene leaves it None.
                if (reference == null) {
                    GameObject gameObject = new GameObject("GameStateManager");

                    reference = gameObject.AddComponent<GameStateManager>();

                    DontDestroyOnLoad(gameObject);

                    if (Application.loadedLevelName == "MainMenu") {
                        currentState = GameState.MainMenu;
                    } else if (Application.loadedLevelName == "Game" || Application.loadedLevelName == "GameLowEnd") {
                        currentState = GameState.Garage;

                        garageLoaded = true;
                    }
                }

                return reference;
            }
        }

        /// <summary>
        /// Static, so the getter can set it before an instance exists, and the state is shared by
        /// all callers.
        /// </summary>
        private static GameState currentState = GameState.None;
        private static GameState nextState = GameState.None;
        private static GameState previousState = GameState.None;

        /// <summary>
        /// Origins for returning out of the backyard and race menu, read through
        /// GetStateBeforeBackyard and GetStateBeforeRaceMenu.
        /// </summary>
        private GameState enteredBackyardFromState;
        private GameState enteredRaceMenuFromState;

        private static bool garageLoaded = false;

        /// <summary>
        /// True only while SwitchState runs the End method of the state being left.
        /// </summary>
        private static bool switchingState = false;

        /// <summary>
        /// Covers the whole coroutine, from the fade out until the fade in starts.
        /// </summary>
        private bool switchInProgress = false;

        /// <summary>
        /// Each state moves the main camera to its own spot; the main menu and backyard share one.
        /// </summary>
        private static Vector3 mainMenuCameraPosition = new Vector3(0, 0, -3000);

        private static Vector3 backyardCameraPosition = new Vector3(0, 0, -3000);

        private static Vector3 garageCameraPosition = new Vector3(0, 0, -500);

        private static Vector3 raceTrackCameraPos = new Vector3(0, 0, -600);
        private static Vector3 raceMenuCameraPos = new Vector3(0, 0, -365);

        /// <summary>
        /// The coroutine waits fadeSpeed plus 0.1 seconds, 1.1 s with this value, before switching.
        /// </summary>
        private static float fadeSpeed = 1f;

        public bool IsSwitchingState() {
            return switchingState;
        }

        public GameState GetCurrentState() {
            return currentState;
        }

        public bool CurrentStateIs(GameState state) {
            return state == currentState;
        }

        public GameState GetPreviousState() {
            return previousState;
        }

        public bool PreviousStateIs(GameState state) {
            return state == previousState;
        }

        public GameState GetStateBeforeBackyard() {
            return enteredBackyardFromState;
        }

        public GameState GetStateBeforeRaceMenu() {
            return enteredRaceMenuFromState;
        }

        public void SwitchToState(GameState newState) {
            // A switch runs to its end; a request while one is fading or loading is dropped.
            if (switchInProgress) {
                return;
            }

            // For example, Garage to Backyard records Garage, and a later RaceTrackMenu to
            // Backyard keeps Garage; likewise, returning to the race menu from a race keeps the
            // origin recorded when the menu was first opened.
            if (newState == GameState.Backyard && currentState != GameState.RaceTrackMenu) { // The mainMenu should not return to Backyard when user is at RaceTrackMenu
                enteredBackyardFromState = currentState;
            } else if (newState == GameState.RaceTrackMenu && currentState != GameState.RaceTrack1 && currentState != GameState.RaceTrack2 && currentState != GameState.RaceTrack3) { // We should not return to RaceTrackMenu when user is not racing and is leaving RaceTrackMenu
                enteredRaceMenuFromState = currentState;
            }
            
            // None is never accepted as a target, so the current state cannot be set back to None
            // here.
            if (newState != GameState.None) {
                nextState = newState;

                StartCoroutine(SwitchStateRoutine());
            }
        }

        private IEnumerator SwitchStateRoutine() {
            switchInProgress = true;
            // The fade out starts before any content changes, and the switch waits until the time
            // above has passed.
            FadeScreen.Fade(0, 1, fadeSpeed, 5f);

            yield return new WaitForSeconds(fadeSpeed + .1f);

            SwitchState();

            // Runs after SwitchState, which has already moved the camera for most new states.
            FadeScreen.UpdatePosition();

            GameObject loadingCircle = null;

            // A circle is shown only if a Start method began an async scene load; the loop then
            // polls once per frame until the load ends.
            if (AsyncSceneLoader.LoadingInProgress()) {
                loadingCircle = LoadingScreen.ShowCircleLoader();
            }

            while (AsyncSceneLoader.LoadingInProgress()) {
                yield return null;
            }

            if (loadingCircle != null) {
                Destroy(loadingCircle);
            }

            yield return null;

            // Yielding on the unload operation waits for it to finish, so objects destroyed by the
            // End methods are released before the screen fades back in.
            yield return Resources.UnloadUnusedAssets();

            FadeScreen.Fade(1, 0, fadeSpeed, 5f);
            // Cleared as soon as the fade in starts, so a new switch may begin while the screen is
            // still fading back in.
            switchInProgress = false;
        }

        private void SwitchState() {
            switchingState = true;

            // Engine has no End or Start work in either switch.
            switch (currentState) { // Unloading current state
                case GameState.Backyard:
                    EndBackyard();
                    break;
                case GameState.Credits:
                    EndCredits();
                    break;
                case GameState.Engine:
                    break;
                case GameState.Garage:
                    EndGarage();
                    break;
                case GameState.MainMenu:
                    EndMainMenu();
                    break;
                case GameState.RaceTrackMenu:
                    EndRaceTrackMenu();
                    break;
                case GameState.RaceTrack1:
                    EndRaceTrack();
                    break;
                case GameState.RaceTrack2:
                    EndRaceTrack();
                    break;
                case GameState.RaceTrack3:
                    EndRaceTrack();
                    break;
                default:
                    break;
            }
            
            // previousState is set before currentState changes, so Start methods can read the
            // state just left; StartRaceTrackMenu uses it to pick music.
            previousState = currentState;

            currentState = nextState; // Swap states

            // With the flag cleared here, IsSwitchingState reports false while the Start methods
            // run.
            switchingState = false; // To prevent wrong behaviour, do this here!

            // The three race tracks share one Start method and pass it their number.
            switch (currentState) { // Loading new state
                case GameState.Backyard:
                    StartBackyard();
                    break;
                case GameState.Credits:
                    StartCredits();
                    break;
                case GameState.Engine:
                    break;
                case GameState.Garage:
                    StartGarage();
                    break;
                case GameState.MainMenu:
                    StartMainMenu();
                    break;
                case GameState.RaceTrackMenu:
                    StartRaceTrackMenu();
                    break;
                case GameState.RaceTrack1:
                    StartRaceTrack(1);
                    break;
                case GameState.RaceTrack2:
                    StartRaceTrack(2);
                    break;
                case GameState.RaceTrack3:
                    StartRaceTrack(3);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The shown credits object; null means none is shown.
        /// </summary>
        GameObject credits;

        /// <summary>
        /// Creating it only when none exists avoids duplicate credits; the settings screen is
        /// removed first.
        /// </summary>
        private void StartCredits() {
            if (credits == null) {
                SettingsScreen.DestroySettingsScreen();

                credits = (GameObject) Instantiate(Resources.Load("ZENVEFENCredits"));
            }
        }

        private void EndCredits() {
            if (credits != null) {
                Destroy(credits);

                credits = null;
            }
        }

        /// <summary>
        /// Reuses the menu object if EndMainMenu only hid it; otherwise it loads the MainMenu scene
        /// asynchronously, which the coroutine waits for.
        /// </summary>
        private void StartMainMenu() {
            // Setup cam position
            Settings.mainCamera.transform.position = mainMenuCameraPosition;

            // Setup scene
            if (MainMenuLogic.instance != null) {
                MainMenuLogic.instance.gameObject.SetActive(true);
            } else {
                AsyncSceneLoader.BeginLoadingScene("MainMenu");
            }
            
            Settings.character.gameObject.SetActive(true);
        }

        /// <summary>
        /// The menu is hidden on normal systems, and on low-end systems only when heading to
        /// Credits.
        /// </summary>
        private void EndMainMenu() {
            // Scene
            Settings.character.UnparentAndDisable();

            if (!Settings.IS_LOW_END_SYSTEM || nextState == GameState.Credits) {
                MainMenuLogic.instance.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Reactivates the garage content that EndGarage hid on normal systems, or loads the "Game"
        /// scene when it was destroyed or never loaded; the driver is then shown unless the current
        /// car is a custom car.
        /// </summary>
        private void StartGarage() {
            if (Settings.sceneManager != null) {
                Settings.sceneManager.EnableContent(true);
            } else {
                AsyncSceneLoader.BeginLoadingScene("Game");
            }

            // Setup cam position
            Settings.mainCamera.transform.position = garageCameraPosition;

            // Neither a current car, nor a custom car spawned
            if (Settings.currentCar == null || !Settings.currentCar.IsCustomCar()) {
                if (Settings.character != null) {
                    // Enable driver
                    Settings.character.gameObject.SetActive(true);
                }
            } else { // A custom car spawned
                if (Settings.character != null) {
                    // Disable driver
                    Settings.character.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// A custom car is saved and destroyed on low-end systems or handed back to the Backyard on
        /// normal ones, and currentCar is cleared either way; a customer car is returned to the
        /// queue only when leaving for the race menu on a normal system, and otherwise stays as
        /// currentCar.
        /// </summary>
        private void EndGarage() {
            if (Settings.currentCar != null) {// Unload car
                Settings.currentCar.DestroyIssueBubbles();

                if (Settings.currentCar.IsCustomCar()) { // Custom car
                    if (Settings.IS_LOW_END_SYSTEM) {
                        Settings.currentCar.SaveAllCustomCarData();

                        Destroy(Settings.currentCar.gameObject);
                    } else {
                        Backyard.instance.ReturnCustomCar(Settings.currentCar);

                        Backyard.instance.RemoveDriver();
                    }

                    Settings.currentCar = null;
                } else { // Normal customer car
                    if (!Settings.currentCar.IsCustomCar() && nextState == GameState.RaceTrackMenu && !Settings.IS_LOW_END_SYSTEM) {
                        Settings.customerQueue.ReturnCurrentCarToQueue();
                    }
                }
            }

            if (Settings.character != null) {
                // Unload driver clothes
                Settings.character.UnparentAndDisable();
            }

            // Unload scene
            Settings.sceneManager.ResetToFirstScene();

            if (Settings.IS_LOW_END_SYSTEM) {
                Destroy(Settings.sceneManager.gameObject);
            } else {
                Settings.sceneManager.EnableContent(false);
            }
        }

        /// <summary>
        /// Loads the race menu scene, or reactivates the menu that EndRaceTrackMenu only hid before
        /// a race.
        /// </summary>
        private void StartRaceTrackMenu() {
            // Preload important assets
            if (RaceTrackMenu.instance == null) {
                AsyncSceneLoader.BeginLoadingScene("RaceTrackMenu");
            } else {
                RaceTrackMenu.instance.gameObject.SetActive(true);
            }

            // Setup cam position
            Settings.mainCamera.transform.position = raceMenuCameraPos;

            if (Settings.allowMusic) {
                // The rally music starts only when arriving from Backyard or Garage, so coming
                // back from a race keeps the music that was playing.
                if (previousState == GameState.Backyard || previousState == GameState.Garage) {
                    SoundManager.Instance.PlayMusic("RallyTheme");
                }
            }
        }

        /// <summary>
        /// On normal systems the menu is only hidden when a race follows, so it can be reactivated
        /// afterwards; in every other case it is destroyed.
        /// </summary>
        private void EndRaceTrackMenu() {
            if (!Settings.IS_LOW_END_SYSTEM) {
                if (nextState == GameState.RaceTrack1 || nextState == GameState.RaceTrack2 || nextState == GameState.RaceTrack3) {
                    RaceTrackMenu.instance.gameObject.SetActive(false);
                } else {
                    Destroy(RaceTrackMenu.instance.gameObject);
                }
            } else {
                Destroy(RaceTrackMenu.instance.gameObject);
            }

            if (nextState == GameState.Garage && Settings.IS_LOW_END_SYSTEM) {
                CustomCarPool.Unload();
            }

            // MainTheme plays whenever the menu is left for anything but a race.
            if (Settings.allowMusic && nextState != GameState.RaceTrack1 && nextState != GameState.RaceTrack2 && nextState != GameState.RaceTrack3) {
                SoundManager.Instance.PlayMusic("MainTheme");
            }
        }

        private void StartRaceTrack(int index) {
            // Index 2, for example, loads the scene "RaceTrack2".
            string trackName = "RaceTrack" + index;

            AsyncSceneLoader.BeginLoadingScene(trackName);

            Camera.main.transform.position = raceTrackCameraPos;
        }

        private void EndRaceTrack() {
            // The race cars go back into the pool before the race manager object is destroyed.
            CustomCarPool.Instance.CollectCars();

            Destroy(RaceManager.instance.gameObject);
        }

        private void StartBackyard() {
            // Preload
            if (Backyard.instance == null) {
                // Instantiating from Resources is not an async scene load, so no loading circle is
                // shown for the backyard.
                Instantiate(Resources.Load("DynamicScenes/BackyardScene"));
            } else {
                Backyard.instance.gameObject.SetActive(true);
            }

            // Setup cam position
            Settings.mainCamera.transform.position = backyardCameraPosition;
        }

        /// <summary>
        /// Unload backyard scene.
        /// </summary>
        private void EndBackyard() {
            // On low-end systems the cars go back to the pool and the backyard is destroyed, and
            // the pool itself is unloaded only when heading to the garage; normal systems just
            // hide the backyard for reuse.
            if (Settings.IS_LOW_END_SYSTEM) {
                CustomCarPool.Instance.CollectCars();

                Destroy(Backyard.instance.gameObject);
                
                if (nextState == GameState.Garage) { // Remove cars after finishing
                    CustomCarPool.Unload();
                }
            } else {
                Backyard.instance.gameObject.SetActive(false);
            }
        }
    }
}
