/*
 * Singleton that holds the race tracks and the spline of the current one. Other code reads start
 * and along-track positions, danger-zone checks and lap counts from it. Only one track is set up
 * here, found by the scene object name "Track1".
 */
using UnityEngine;

namespace ZENVEFEN {
    public class TrackManager : MonoBehaviour {
        public static TrackManager instance;

        CR_Spline crSpline;
        
        private RaceTrack[] tracks;
        private int currentTrackIndex;

        void Awake(){
            if(instance == null) {
                instance = this;
            } else {
                // Removes only this duplicate component, not its GameObject, so the first instance
                // stays the singleton.
                DestroyImmediate(this);
            }
        }

        void Start () {
            tracks = new RaceTrack[1];
            tracks[0] = GameObject.Find("Track1").GetComponent<RaceTrack>();
            
            currentTrackIndex = 0;
            
            // Position queries depend on crSpline, so they are only valid after this has run in
            // Start.
            InitCurrentTrack();
        }
        
        public void InitCurrentTrack(){
            crSpline = tracks[currentTrackIndex].GetPath();
        }
        
        public Vector3 GetStartPosition(){
            return crSpline.Interp(0);
        }
        
        /// <summary>
        /// t is the spline parameter, where 0 is the start position.
        /// </summary>
        public Vector3 GetPositionAt(float t){
            return crSpline.Interp(t);
        }
        
        public bool IsInDangerZone(Vector3 position){
            return tracks[currentTrackIndex].IsInDangerZone(position);
        }
        
        public int GetNrofLapsForCurrentTrack(){
            return tracks[currentTrackIndex].nrofLaps;
        }
    }
}
