/*
 * Drives one page arrow of the bonus catalog. SetupArrow must supply the BonusKatalog before Start
 * runs, because Start already calls its RequestRendering. Touches are ignored until
 * SetRendererAndCollidersTo(true) sets canClick. A press plays a sound and shrinks the arrow;
 * UnPress then turns the page and scales the arrow back, and DoneClicking asks the catalog to
 * render again.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class BonusKatalogPageArrow : TouchHandler
{
	private Transform _transform;
	private GameObject _gameObject;
	private BonusKatalog bonusKatalog;
	public AudioClip clip;
	bool canClick = false;
	
	protected override void Start()
	{
		base.Start();
		_transform = this.transform;
		_gameObject = this.gameObject;
		// Adds MeshColliders only to rendered children that lack a collider, so the raycast has
		// something to hit.
		AddCollidersToThis(_gameObject);
		RequestRendering();
	}
	
	private void AddCollidersToThis(GameObject g)
	{
		foreach(Renderer r in g.GetComponentsInChildren<Renderer>())
		{
			if (r.gameObject.collider == null)
			{
				r.gameObject.AddComponent<MeshCollider>();
			}
		}
	}
	
	private void SetCollidersTo(bool boolean)
	{
		foreach (Collider c in this.gameObject.GetComponentsInChildren<Collider>())
		{
			c.enabled = boolean;
		}
	}
	
	private void SetRendersTo(bool boolean)
	{
		foreach (Renderer r in this.gameObject.GetComponentsInChildren<Renderer>())
		{
			r.enabled = boolean;
		}
	}
	
	public void SetupArrow(BonusKatalog bk)
	{
		bonusKatalog = bk;
	}
	
	protected override void OnBeganTouch(GenericTouch touch, int fingerId)
	{
		RaycastHit hit;
		if(Physics.Raycast(Camera.main.ScreenPointToRay(touch.position), out hit, 1000.0f) && hit.collider.transform.IsChildOf(_transform) && canClick == true)
		{
			PressButton();
		}
	}
	
	public void PressButton()
	{
		SoundManager.Instance.PlaySoundAtPoint("GUI/Knapptryck_1",1.0f);
		// Shrinks x and y to 80% while z stays at 1.
		Vector3 butt = Vector3.one*0.8f;
		butt.z = 1.0f;
		// Colliders stay off through both tweens, so extra taps cannot queue more page turns.
		// Within this class, only SetRendererAndCollidersTo(true) turns them back on.
		SetCollidersTo(false);
		HOTween.To(_transform, 0.337f,new TweenParms().Ease(EaseType.EaseOutExpo).Prop("localScale",butt).OnComplete(UnPress));
	}
	
	private void UnPress()
	{
		ClickLogic();
		HOTween.To(_transform, 0.337f, new TweenParms().Ease(EaseType.EaseOutExpo).Prop("localScale", Vector3.one).OnComplete(DoneClicking));
	}
	
	private void RequestRendering()
	{
		bonusKatalog.RequestRendering();
	}
	
	public void SetRendererAndCollidersTo(bool boolean)
	{
		if(boolean == true)
		{
			SetCollidersTo(true);
			SetRendersTo(true);
			canClick = true;
		}
		else
		{
			SetCollidersTo(false);
			SetRendersTo(false);
			canClick = false;
		}
	}
	
	private void DoneClicking()
	{
		RequestRendering();
	}
	
	private void ClickLogic()
	{
		
		// The direction comes from the name: any name containing "ArrowLeft" steps left, and every
		// other name steps right.
		if(_gameObject.name.Contains("ArrowLeft"))
		{
			bonusKatalog.StepLeftThroughPages();
		}
		else
		{
			bonusKatalog.StepRightThroughPages();
		}
	}
	
	
	
	private void TouchEndedOrCanceledLogic(int fingerId)
	{
		
	}
	
	protected override void OnEndedTouch(GenericTouch touch, int fingerId)
	{
		TouchEndedOrCanceledLogic(fingerId);
	}
	
	protected override void OnCanceledTouch(GenericTouch touch, int fingerId)
	{
		TouchEndedOrCanceledLogic(fingerId);
	}
}
