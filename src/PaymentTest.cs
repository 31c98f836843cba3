/*
 * Triggers a 15-coin payment on Space through the Payment on this object, between the two assigned
 * transforms.
 */
using UnityEngine;
using Holoville.HOTween;

public class PaymentTest : MonoBehaviour {
	public Transform fromHere;
	public Transform toHere;
	// Use this for initialization
	void Start () {
		
	}

	void Update () {
		
		if (Input.GetKeyDown(KeyCode.Space)){
			gameObject.GetComponent<Payment>().Pay(fromHere.position, toHere.position, new Vector3(0, 400, 0), 15, 1.337f, 0.1f);
		}
	}
}
