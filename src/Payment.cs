/*
 * Animates a payment as a stream of coin prefabs flying from one point to another on a curved
 * path, and shows a cash register drawer while coins are still arriving. Pay launches the first
 * coin and arms a timer. Each coin's launch starts a coroutine that spawns the next coin after a
 * delay. Every landed coin shrinks, is destroyed, plays a sound and adds one heart. Each frame
 * CashRegisterLogic reads the shared timer to open the drawer once, then close it once the timer
 * runs out.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using ZENVEFEN;

public class Payment : MonoBehaviour {

	/// <summary>
	/// Found in Start as the sibling child KassaLada; its renderers are toggled to show or hide the
	/// drawer.
	/// </summary>
	private GameObject cashRegisterBox;
	/// <summary>
	/// closeIt and openIt make each open and each close happen once; a Pay while the drawer is open
	/// only extends the timer, with no second open sound.
	/// </summary>
	bool closeIt = false;
	bool openIt = true;
	/// <summary>
	/// Negative means idle; starting at -1 keeps the drawer untouched until the first Pay.
	/// </summary>
	float openCashRegisterTimer = -1f;

	// Use this for initialization
	void Start () 
	{
		ZENVEFEN.Settings.payment = this;
		cashRegisterBox = transform.parent.FindChild("KassaLada").gameObject;
	}

	public void Pay(Vector3 fromHere, Vector3 toHere, Vector3 curvePoint, int amount, float duration, float delay){
		StartPaying(fromHere, toHere, curvePoint, amount, duration, delay);
		// Keeps the drawer open for the flight time plus the spawn delays and five extra delays:
		// 15 coins at duration 1.337 and delay 0.1 give 1.337 + 0.1 × 20 = 3.337 seconds.
		openCashRegisterTimer = duration + delay * (amount + 5);
	}

	void CompletedPayment(TweenEvent e){
		// The landed coin arrives as the first tween parameter from StartPaying or PayNext.
		var arg = e.parms[0] as GameObject;	

		HOTween.To(arg.transform, 0.5f, new TweenParms().Ease(EaseType.EaseOutSine).Prop("localScale", Vector3.zero));
		Destroy(arg, 1.1f);
		AudioSource.PlayClipAtPoint(SFX.Load("Allmant/Tada"), Vector3.zero);
		// Each coin, not each payment, adds one heart.
		Database.bonusKatalogData.SetHearts(Database.bonusKatalogData.GetHearts() + 1);
		gameObject.GetComponent<Heartometer>().IncreaseMoneyInRegister();

	}

	void StartPaying(Vector3 fromHere, Vector3 toHere, Vector3 curvePoint, int amount, float duration, float delay){
		GameObject s = Instantiate(Resources.Load("Payment/mynt1")) as GameObject;
		s.transform.position = fromHere;

		HOTween.To(s.transform, duration, new TweenParms()
                                           .Ease(EaseType.Linear)
                                           .Prop("position", toHere)
                                           .OnComplete(CompletedPayment, s, amount));

		Sway1(s, curvePoint, duration);
		// The first coin counts as one, and PayNext spawns currentAmount + 1 coins, so passing
		// amount - 2 totals amount coins: 15 gives 1 + 14. An amount of 1 or less yields just this
		// one coin.
		if(amount > 1) StartCoroutine(PayNext(fromHere, toHere, curvePoint, amount - 2, duration, delay));
	}

	public IEnumerator PayNext(Vector3 fromHere, Vector3 toHere, Vector3 curvePoint, int currentAmount, float duration, float delay){
		yield return new WaitForSeconds(delay);

		GameObject g = null;
		// Either coin prefab, with equal odds.
		if(Random.Range(0, 2) == 1) g = Instantiate(Resources.Load("Payment/mynt1")) as GameObject;
		else g = Instantiate(Resources.Load("Payment/mynt2")) as GameObject;

		Renderer coinRenderer = g.transform.GetChild(0).gameObject.renderer;
		// Landing x spreads over a 160-unit strip centred on toHere.x, narrowed by the coin's
		// width so the whole coin stays inside: a 40-wide coin lands within ±60.
		float myntWidth = coinRenderer.bounds.max.x - coinRenderer.bounds.min.x;
		float goalWidth = 160f;
		float totalWidth = goalWidth - myntWidth;

		Vector3 t = new Vector3(Random.Range(toHere.x - totalWidth * .5f, toHere.x + totalWidth * .5f), toHere.y, toHere.z);
		// The start point jitters up to 25 units in x and y, so coins don't stack at the source.
		Vector3 f = new Vector3(Random.Range(fromHere.x - 25f, fromHere.x + 25f), Random.Range(fromHere.y - 25f, fromHere.y + 25f), fromHere.z);
		g.transform.position = f;

		HOTween.To(g.transform, duration, new TweenParms()
                                           .Ease(EaseType.Linear)
                                           .Prop("position", t)
                                           .OnComplete(CompletedPayment, g, currentAmount));

		Sway1(g, curvePoint, duration);
		// Counts down to 0, spawning one coin per step, so currentAmount 13 yields 14 coins.
		if(currentAmount != 0) StartCoroutine(PayNext(fromHere, toHere, curvePoint, currentAmount - 1, duration, delay));
	}
	
	// Update is called once per frame
	void Update () {
		
		// The payment and reset keys are for testing in the editor only.
		if (Application.isEditor && Input.GetKeyDown(KeyCode.Space)){
			// Editor-only test payment: 15 coins arcing 400 units up.
			gameObject.GetComponent<Payment>().Pay(new Vector3(230f, -88f, -266f), new Vector3(-312f, -360f, -266f), new Vector3(0, 400, 0), 15, 1.337f, 0.1f);
		}
		if(Application.isEditor && Input.GetKeyDown(KeyCode.Return)){
			Database.bonusKatalogData.SetHearts(0);
		}

		CashRegisterLogic();
	}
	
	void CashRegisterLogic(){
		// Opens on the first frame the timer runs and closes on the first frame after it drops
		// below zero.
		if(openCashRegisterTimer < 0){
			if(closeIt){
				CloseCashRegister();
				closeIt = false;
				openIt = true;
			}
		}else{
			openCashRegisterTimer -= Time.deltaTime;
			if(openIt){
				OpenCashRegister();
				closeIt = true;
				openIt = false;
			}
		}		
	}
	
	public void OpenCashRegister(){
		bool playedSound = false;
		// The sound plays only if some renderer was hidden, so opening an open drawer is silent.
		foreach (Renderer current in cashRegisterBox.GetComponentsInChildren<Renderer>()) {
			if(!current.enabled){
				playedSound = true;
			}
			current.enabled = true;
		}
		if(playedSound) SoundManager.Instance.PlaySoundAtPoint("Allmant/Cash_register", 1f);
	}
	
	public void CloseCashRegister(){
		bool playedSound = false;
		// Mirrors OpenCashRegister: closing a closed drawer is silent.
		foreach (Renderer current in cashRegisterBox.GetComponentsInChildren<Renderer>()) {
			if(current.enabled){
				playedSound = true;
			}
			current.enabled = false;
		}
		if(playedSound) SoundManager.Instance.PlaySoundAtPoint("Allmant/Cash_register_close", 1f);
	}
	
	public void Sway1(GameObject gParent, Vector3 curvePoint, float duration){
		
		// Tweens the coin's first child, not the coin, so this arc adds to the parent's linear
		// flight. It goes out to curvePoint over half the duration, then Sway2 brings it back to
		// the origin over the other half.
		GameObject swayChild = gParent.transform.GetChild(0).gameObject;

		Vector3 put = curvePoint;

		HOTween.To(swayChild.transform, duration * .5f, new TweenParms()
		          				.Ease(EaseType.EaseOutCirc)
		                        .Prop("localPosition", put)
		                                            .OnComplete(Sway2, swayChild, duration));
	}
	
	void Sway2(TweenEvent e){
		var arg = e.parms[0] as GameObject;
		// The second parameter is the full duration Sway1 received; halving it matches Sway1's
		// half.
		var arg2 = (float) e.parms[1];
		HOTween.To(arg.transform, arg2 * 0.5f, new TweenParms()
		                                            .Ease(EaseType.EaseInCirc)
		                                            .Prop("localPosition", Vector3.zero));
	}
	
}
