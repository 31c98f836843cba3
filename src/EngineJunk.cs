/*
 * Makes a junk piece that rocks while the engine runs and can be dragged by a finger while it is
 * still. Engine events containing Start or Stop switch the rocking on or off. A touch that hits
 * the piece claims that finger, and Update then eases the piece toward the finger. Release reports
 * the home position and the bubble to Engine.TryFixJunk, then drops the piece and destroys it.
 */
using ZENVEFEN;
using System;
using UnityEngine;

public class EngineJunk : TouchHandler
{
	/// <summary>
	/// 7777 means no finger holds the piece; OnBeganTouch ignores touches until
	/// TouchEndedOrCanceledLogic restores this value.
	/// </summary>
	private int currentFingerId = 7777;

	private Transform _transform;

	private GameObject _gameObject;

	private Quaternion originalRotation;

	private Vector3 originalPosition;

	private bool vibrate;

	private bool clicklean;

	private Vector3 lerpPos;

	public GameObject myEngineIssueBubble;

	private bool vibDir;

	private float vibrateTimer = 0.04f;

	public float vibrateTimerLegacy = 0.04f;

	public float max = 1f;

	public float min = -1f;

	public iTween.EaseType aesTyp = iTween.EaseType.easeInBounce;

	private void Awake()
	{
		// Removed again in OnDestroy; the static singleton would otherwise keep a reference to
		// this piece.
		EngineEventManager.Instance.EngineEvent += new EngineEventManager.EngineEventHandler(this.OnEngineEvent);
	}

	protected override void Start()
	{
		base.Start();
		this._transform = base.transform;
		this._gameObject = base.gameObject;
		this.originalRotation = this._transform.rotation;
		this.originalPosition = this._transform.position;
		this.AddColliders();
		// Range(0, 2) returns 0 or 1, so each starting swing direction is picked about half the
		// time.
		if (UnityEngine.Random.Range(0, 2) == 1)
		{
			this.vibDir = false;
		}
		else
		{
			this.vibDir = true;
		}
	}

	private void AddColliders()
	{
		foreach (Renderer current in this._gameObject.GetComponentsInChildren<Renderer>())
		{
			if (current.gameObject.collider == null)
			{
			}
		}
	}

	private void SetRenderersOnThisObject(GameObject g, bool boolean)
	{
		g.SetActive(boolean);
		foreach (Renderer renderer in g.GetComponentsInChildren<Renderer>())
		{
			renderer.enabled = boolean;
		}
	}

	private void OnEngineEvent(string evt)
	{
		// These are substring tests, so any text containing Start or Stop counts; if both appear,
		// Stop is checked last and wins.
		if (evt.Contains("Start"))
		{
			this.vibrate = true;
		}
		if (evt.Contains("Stop"))
		{
			this.vibrate = false;
		}
	}

	protected override void OnBeganTouch(GenericTouch touch, int fingerId)
	{
		if (this.currentFingerId != 7777)
		{
			return;
		}
		// RaycastAll is used, so a hit on a child still counts when another collider lies in front
		// of it.
		RaycastHit[] array = Physics.RaycastAll(Camera.main.ScreenPointToRay(touch.position), 2000f);
		for (int i = 0; i < array.Length; i++)
		{
			RaycastHit raycastHit = array[i];
			if (raycastHit.collider.transform.IsChildOf(this._transform))
			{
				this.ClickLogic(fingerId, touch);
				break;
			}
		}
	}

	protected override void OnMovedTouch(GenericTouch touch, int fingerId)
	{
		if (this.currentFingerId == fingerId && this.clicklean)
		{
			this.lerpPos = Camera.main.ScreenToWorldPoint(touch.position);
		}
	}

	private void ClickLogic(int fingerId, GenericTouch touch)
	{
		// A rocking piece can't be grabbed, and release sets vibrate, so a dropped piece can't be
		// grabbed again.
		if (this.vibrate)
		{
			return;
		}
		Vector3 localPosition = this.myEngineIssueBubble.transform.localPosition;
		localPosition.z = -50f;
		this.myEngineIssueBubble.transform.localPosition = localPosition;
		this.currentFingerId = fingerId;
		this.clicklean = true;
		// Unparented so the drag moves it in world space.
		this._transform.parent = null;
		this.lerpPos = Camera.main.ScreenToWorldPoint(touch.position);
	}

	private void Update()
	{
		if (this.clicklean)
		{
			// Touch points carry no depth, so z is fixed 100 units beyond the camera; a lerp
			// factor of 10 × smoothDeltaTime closes about a sixth of the gap per frame at 60 fps.
			this.lerpPos.z = Camera.main.transform.position.z + 100f;
			this._transform.position = Vector3.Lerp(this._transform.position, this.lerpPos, Time.smoothDeltaTime * 10f);
		}
		if (this.vibrate)
		{
			// Every vibrateTimerLegacy seconds the direction flips and a rotation tween toward z =
			// max or min starts, so the piece rocks between the two angles.
			if (this.vibrateTimer < 0f)
			{
				this.vibDir = !this.vibDir;
				if (this.vibDir)
				{
					iTween.RotateTo(this._gameObject, iTween.Hash(new object[]
					{
						"rotation",
						new Vector3(0f, 0f, this.max),
						"time",
						this.vibrateTimerLegacy,
						"easetype",
						this.aesTyp
					}));
				}
				else
				{
					iTween.RotateTo(this._gameObject, iTween.Hash(new object[]
					{
						"rotation",
						new Vector3(0f, 0f, this.min),
						"time",
						this.vibrateTimerLegacy,
						"easetype",
						this.aesTyp
					}));
				}
				this.vibrateTimer = this.vibrateTimerLegacy;
			}
			else
			{
				this.vibrateTimer -= Time.deltaTime;
			}
		}
		else
		{
			// With rocking off, the rotation snaps back to its value from Start on every frame.
			this._transform.rotation = this.originalRotation;
		}
	}

	private void TouchEndedOrCanceledLogic(int fingerId)
	{
		if (fingerId == this.currentFingerId)
		{
			this.clicklean = false;
			Vector3 position = this._transform.position;
			// The drop target keeps the current x and z but lies far below.
			position.y = -2000f;
			this.vibrate = true;
			// The home position with the current depth is sent to Engine along with the bubble.
			Vector3 newPos = this.originalPosition;
			newPos.z = this._transform.position.z;
			Engine.GetEngineGameObject().GetComponent<Engine>().TryFixJunk(newPos, this.myEngineIssueBubble);
			// iTween calls End by name once the 1.337 s fall completes.
			iTween.MoveTo(this._gameObject, iTween.Hash(new object[]
			{
				"position",
				position,
				"time",
				1.337f,
				"easetype",
				iTween.EaseType.easeOutSine,
				"oncomplete",
				"End"
			}));
			// This frees the finger lock, while vibrate still blocks a new grab.
			this.currentFingerId = 7777;
		}
	}

	private void End()
	{
		this.vibrate = false;
		// The object is destroyed one second after the fall.
		UnityEngine.Object.Destroy(this._gameObject, 1f);
	}

	protected override void OnDestroy()
	{
		EngineEventManager.Instance.EngineEvent -= new EngineEventManager.EngineEventHandler(this.OnEngineEvent);
		base.OnDestroy();
	}

	protected override void OnEndedTouch(GenericTouch touch, int fingerId)
	{
		this.TouchEndedOrCanceledLogic(fingerId);
	}

	protected override void OnCanceledTouch(GenericTouch touch, int fingerId)
	{
		this.TouchEndedOrCanceledLogic(fingerId);
	}
}
