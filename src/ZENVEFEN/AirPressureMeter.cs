/*
 * Drives a needle gauge. A 0–1 percentage maps linearly onto the z rotation of the "Layer/Meter"
 * child, from 31 degrees at 0 to −250 at 1, and GetAirPressure reads the stored angle back as a
 * percentage. The gauge scales in when Start runs and can scale out, optionally destroying itself.
 * IsUp reports whether the appear tween has finished and no disappear has begun since.
 */
using UnityEngine;

namespace ZENVEFEN
{
	public class AirPressureMeter : MonoBehaviour 
	{
		bool isUp = false;

		GameObject meter;

		float currentAngle;

		float meterMinAngle = 31;
		float meterMaxAngle = -250;

		void Start () 
		{
			meter = UnityExtension.GetChildByName(UnityExtension.GetChildByName(gameObject, "Layer"), "Meter");
			Holoville.HOTween.HOTween.Init();
			meter.transform.localEulerAngles = Vector3.forward * currentAngle;
			Appear();
		}

		/// <summary>
		/// Only stores the angle, so it must be called before Start runs for Start to apply it to
		/// the needle.
		/// </summary>
		public void SetStartAngle(float airPressure)
		{
			float _totAngle = meterMinAngle - meterMaxAngle;
			currentAngle = meterMinAngle - (_totAngle * airPressure);
		}

		public void UpdateMeter(float toPercentage)
		{
			SetMeterTo(toPercentage);
			meter.transform.localEulerAngles = Vector3.forward * currentAngle;
		}

		void WobbleMeter()
		{
			float wobbledAngle = currentAngle + Random.Range(-3.0f, 3.0f);
			meter.transform.localEulerAngles = Vector3.forward * wobbledAngle;
		}
	
		/// <summary>
		/// A zero scale grows to one. Any other scale is kept as the target, and the tween starts
		/// from zero.
		/// </summary>
		public void Appear()
		{
			if(transform.localScale == Vector3.zero)
			{
				Holoville.HOTween.HOTween.To(transform, 0.5f, new Holoville.HOTween.TweenParms().Ease(Holoville.HOTween.EaseType.EaseOutSine).Prop("localScale", Vector3.one).OnComplete(delegate(){isUp = true;}));
			}
			else
			{
				Holoville.HOTween.HOTween.From(transform, 0.5f, new Holoville.HOTween.TweenParms().Ease(Holoville.HOTween.EaseType.EaseOutSine).Prop("localScale", Vector3.zero).OnComplete(delegate(){isUp = true;}));
			}
		}

		public void Disappear(bool selfDestruct)
		{
			isUp = false;
			if(selfDestruct)
			{
				Holoville.HOTween.HOTween.To(transform, 0.25f, new Holoville.HOTween.TweenParms().Ease(Holoville.HOTween.EaseType.EaseInSine).Prop("localScale", Vector3.zero).OnComplete(SelfDestruct));
			}
			else
			{
				Holoville.HOTween.HOTween.To(transform, 0.25f, new Holoville.HOTween.TweenParms().Ease(Holoville.HOTween.EaseType.EaseInSine).Prop("localScale", Vector3.zero));
			}
		}

		/// <summary>
		/// The span is 31 − (−250) = 281. For example, 0.5 gives 31 − 140.5 = −109.5 degrees.
		/// Values outside 0–1 are not clamped.
		/// </summary>
		public void SetMeterTo(float percentage)
		{
			float _totAngle = meterMinAngle - meterMaxAngle;
			currentAngle = meterMinAngle - (_totAngle * percentage);
			meter.transform.localEulerAngles = Vector3.forward * currentAngle;
		}

		public float GetAirPressure()
		{
			float _totAngle = meterMinAngle - meterMaxAngle;
			return (meterMinAngle - currentAngle)/_totAngle;
		}

		/// <summary>
		/// Exact float comparison: true only when the stored angle is exactly −250, as after
		/// SetMeterTo(1).
		/// </summary>
		public bool IsAtMax()
		{
			if(currentAngle == meterMaxAngle)
				return true;

			return false;
		}

		public bool IsAtMin()
		{
			if(currentAngle == meterMinAngle)
				return true;
			
			return false;
		}

		public bool IsUp()
		{
			return isUp;
		}

		public void SelfDestruct()
		{
			Destroy(gameObject);
		}
	}
}
