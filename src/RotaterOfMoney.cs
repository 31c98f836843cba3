using UnityEngine;

public class RotaterOfMoney : MonoBehaviour {

	bool dir = false;

	void Start(){
		// Picks true or false with equal chance; Range with integers excludes the upper bound.
		if(Random.Range(0, 2) == 1) dir = true;
	}

	// Update is called once per frame
	void Update () 
	{
	}
}
