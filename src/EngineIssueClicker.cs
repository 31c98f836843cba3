/*
 * Scales a tool up and back down when the mouse presses on this object or any of its children,
 * then blocks further presses until a cooldown runs out after release.
 */
using Holoville.HOTween;
using System.Collections;
using UnityEngine;

public class EngineIssueClicker : MonoBehaviour
{
	public Transform myTool;

	private bool clicklean;

	private float clickley = 1f;

	private void Start()
	{
	}

	private void Update()
	{
		if (Input.GetMouseButton(0))
		{
			if (this.clicklean)
			{
				return;
			}
			// Set before the raycast, so a held button triggers at most one check; a miss still
			// leaves the lock on until the cooldown below ends.
			this.clicklean = true;
			RaycastHit raycastHit;
			if (this.myTool != null && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out raycastHit, 1000f) && raycastHit.collider.transform.IsChildOf(base.transform))
			{
				this.ClickIndicate();
			}
		}
		else if (this.clicklean)
		{
			// After release, clickley counts down by frame time and the lock clears once it drops
			// below zero; ClickAnim sets it to 1.2, so about 1.2 s must pass.
			if (this.clickley < 0f)
			{
				this.clicklean = false;
			}
			else
			{
				this.clickley -= Time.deltaTime;
			}
		}
	}

	private void ClickIndicate()
	{
		base.StartCoroutine(this.ClickAnim());
	}

	private IEnumerator ClickAnim()
	{
		this.clickley = 1.2f;
		Vector3 oScale = this.myTool.localScale;
		HOTween.To(this.myTool, 0.337f, new TweenParms().Ease(EaseType.EaseInExpo).Prop("localScale", oScale * 1.337f));
		// The 0.337 s grow tween has finished by now, so the shrink starts from the enlarged scale
		// and returns to the saved one.
		yield return new WaitForSeconds(0.4f);
		HOTween.To(this.myTool, 0.337f, new TweenParms().Ease(EaseType.EaseOutExpo).Prop("localScale", oScale));
		yield break;
	}
}
