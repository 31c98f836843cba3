/*
 * Dims a container by enabling the renderer of its child named "Dark" while its price is greater
 * than the hearts count from Database.bonusKatalogData; SetCurrentPrice checks at once, LateUpdate
 * rechecks about once per second, and an equal count leaves it undimmed.
 */
using UnityEngine;

public class ContainerUpdater : MonoBehaviour {



	int currentPrice = 0;
	int lastSumOfPlayerMoney = 0;
	float checkupTimer = 1f;

	public void SetCurrentPrice(int cp){
		currentPrice = cp;

		lastSumOfPlayerMoney = Database.bonusKatalogData.GetHearts();
		if(currentPrice > lastSumOfPlayerMoney){
			SetDarkOverlay(true);
		}else{
			SetDarkOverlay(false);
		}
	}

	void Start () {
	
	}
	
	// Update is called once per frame
	void LateUpdate () {
		if(checkupTimer < 0){
			lastSumOfPlayerMoney = Database.bonusKatalogData.GetHearts();
			if(currentPrice > lastSumOfPlayerMoney){
				SetDarkOverlay(true);
			}else{
				SetDarkOverlay(false);
			}
			checkupTimer = 1.0f;
		}else{
			checkupTimer -= Time.deltaTime;
		}
	}

	void SetDarkOverlay(bool boolean){
		gameObject.transform.FindChild("Dark").gameObject.renderer.enabled = boolean;
	}
}
