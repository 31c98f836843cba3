using UnityEngine;

namespace ZENVEFEN
{
	/// <summary>
	/// Switches a cap between its "Opened" and "Closed" child graphics. Start renames it "FuelCap"
	/// or "SocketCap" and closes it. Open and Close need Start to have run first.
	/// </summary>
	public class FuelCap : MonoBehaviour {
	
		GameObject openGraphics;
		GameObject closedGraphics;
	
		void Start () {
			// Just for validation purpose
			if(name.Contains("Fuel"))
				name = "FuelCap";
			else
				name="SocketCap";
				
			openGraphics = gameObject.GetChildByName("Opened");
			closedGraphics = gameObject.GetChildByName("Closed");
			
			Close();	
		}
		
		public void Open() {	
			closedGraphics.SetActive(false);
			openGraphics.SetActive(true);
		}
		
		public void Close() {	
			closedGraphics.SetActive(true);
			openGraphics.SetActive(false);
		}
	
	}
	
}
