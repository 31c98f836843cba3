/*
 * Wraps one track. Start reads the name of the child iTween path and the child danger zone, if
 * there is one. Later calls build a closed spline from that path and answer danger-zone checks.
 */
using UnityEngine;

public class RaceTrack : MonoBehaviour {
	
	public int 			nrofLaps;
	
	private string 		trackName;
	
	private ZENVEFEN.DangerZone dangerZone;
	
	private void Start() {
		trackName = GetComponentInChildren<iTweenPath>().pathName;
		
		dangerZone = GetComponentInChildren<ZENVEFEN.DangerZone>();
	}
	
	public ZENVEFEN.CR_Spline GetPath() {
		Vector3[] path = iTweenPath.GetPath(trackName);
		ZENVEFEN.CR_Spline spline = new ZENVEFEN.CR_Spline(path);
		spline.ClosePath();
		return spline;
	}
	
	public bool IsInDangerZone(Vector3 position) {
		if (dangerZone == null) { return false; }
		return dangerZone.IsInDangerZone(position);
	}
	
}
