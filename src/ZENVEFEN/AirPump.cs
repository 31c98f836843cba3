/*
 * Runs the tire-service air pump. IsAtDockingPoint picks the car wheel under the handle. Docking
 * start plays the inflate or deflate loop, spawns a pressure meter beside that wheel, sets the
 * meter and bellows to the wheel's inflation rate, and locks the wheel against dragging. Each
 * update then swings the wheel's pressure between maximum and minimum, with the bellows following
 * the reading. Docking end stops the sounds, unlocks the wheel, removes the meter and tells the
 * car the pressure changed. The mode is kept between dockings.
 */
using UnityEngine;
using System.Collections;

namespace ZENVEFEN
{
	public class AirPump : Pump 
	{
		private AirPumpMode mode;
		private AirPressureMeter airPressureMeter;
		private Bellows bellows;
		private Wheel targetWheel;
		private bool maxInflationLimitReached;
		
		public override void Start()
		{
			base.Start();
			bellows = transform.root.GetComponentInChildren<Bellows>();
		}
		
		// Tire service
		public override float CalculateHoseLength(Transform[] hoseSegments)
		{
			float length = 0;
			for(int i = 0; i < hoseSegments.Length; i++)
			{
				length += hoseSegments[i].localScale.x;
			}
			
			// Sums the segments' x scales and adds 30%. For example, three segments of 20 give 78.
			return length * 1.3f;
		}

		public override Vector3 CalculateAnchorPoint(Transform[] hoseSegments)
		{
			// The anchor is the last segment's position shifted along its right axis by its
			// collider's world-space half-width, which puts it at that segment's outer edge.
			Vector3 anchorPoint =  hoseSegments[hoseSegments.Length - 1].position;
			float extentsX = hoseSegments[hoseSegments.Length - 1].collider.bounds.extents.x;
			Vector3 offset = hoseSegments[hoseSegments.Length - 1].right * extentsX;
			 
			return anchorPoint + offset;
		}
		
		public override bool IsAtDockingPoint(Vector3 position)
		{
			// If there is no car, there is nowhere to dock.
			if(Settings.currentCar != null)
			{
				// Get the wheel that lies at this position at the car
				targetWheel = Settings.currentCar.IsInRangeOfWheel(position);
				// targetWheel is assigned even when the lookup fails, so a miss clears any earlier
				// wheel.
				if(targetWheel != null)
				{
					return true;
				}
			}
			return false;
		}
		
		public override void OnDockingRoutineStarted()
		{
			if(mode == AirPumpMode.Inflate)
			{
				SoundManager.Instance.PlaySound("Dackservice/Luft_in", true);
			}
			else if(mode == AirPumpMode.Deflate)
			{
				SoundManager.Instance.PlaySound("Dackservice/Luft_ut", true);
			}
			
			GameObject airPressureMeterObject = Instantiate(Resources.Load("TireService/AirPressureMeter")) as GameObject;
			airPressureMeterObject.transform.position = GetAirPressureMeterPosition();
			airPressureMeter = airPressureMeterObject.GetComponent<AirPressureMeter>();
			// The wheel's inflation rate serves as both the meter's start angle and the bellows
			// percentage.
			airPressureMeter.SetStartAngle(targetWheel.GetInflationRate());
			bellows.LerpToPercentage(targetWheel.GetInflationRate());
			
			targetWheel.EnableDragdropping(false);
		}

		public override void OnDockingRoutineUpdate()
		{
			// Nothing changes until the meter has finished appearing.
			if(targetWheel != null && airPressureMeter.IsUp())
			{
				switch(mode)
				{
				case AirPumpMode.Inflate: // Inflate wheel
					if(!airPressureMeter.IsAtMax())
					{
						airPressureMeter.UpdateMeter(targetWheel.Inflate());
					}
					else
					{
						airPressureMeter.UpdateMeter(1.0f);
						// At the top the meter is pinned to 1 and the mode flips. Holding the
						// handle in place therefore cycles the tire between inflating and
						// deflating.
						mode = AirPumpMode.Deflate;
					}
					break;
				case AirPumpMode.Deflate: // Deflate wheel
					if(!airPressureMeter.IsAtMin())
					{
						airPressureMeter.UpdateMeter(targetWheel.Deflate());
					}
					else
					{
						airPressureMeter.UpdateMeter(0.0f);
						mode = AirPumpMode.Inflate;
					}
					break;
				}
				
				// The bellows mirror the current pressure every frame, and the car refits itself
				// to the changed wheel size.
				bellows.SetToPercentage(airPressureMeter.GetAirPressure());
				Settings.currentCar.AdjustToWheelSize();
			}
		}
		
		public override void OnDockingRoutineEnded()
		{	
			SoundManager.Instance.StopSound("Dackservice/Luft_in");
			SoundManager.Instance.StopSound("Dackservice/Luft_ut");
			
			if(targetWheel != null)
			{
				targetWheel.EnableDragdropping(true);
				
				// A wheel left at full pressure is snapped to its maximum scale.
				if(airPressureMeter.IsAtMax())
				{
					targetWheel.SetToMaxScale();
				}
			}
			
			bellows.Animate(false);
			
			airPressureMeter.Disappear(true);
			airPressureMeter = null;
			
			if(Settings.currentCar != null && targetWheel != null)
			{
				Settings.currentCar.OnChangedAirPressure(targetWheel);
			}
		}
		
		/// <summary>
		/// Plays a creak and wobbles the wheel for up to 2 seconds. If the meter stays at maximum
		/// for the whole time, the wheel is removed from the car and destroyed, the handle is
		/// dropped and an explosion plays. If the pressure drops, the meter disappears or the wheel
		/// goes away, only the creak is stopped.
		/// </summary>
		private IEnumerator WheelExplodeRoutine()
		{
			SoundManager.Instance.PlaySound("Dackservice/Dackknarr", false);
			maxInflationLimitReached = true;
			bool pressureUnchanged = true;
			
			float elapsedTime = 0;
			while(elapsedTime <= 2 && pressureUnchanged && targetWheel != null)
			{
				targetWheel.WobbleScale();
				
				if(airPressureMeter != null)
				{
					if(!airPressureMeter.IsAtMax())
					{
						pressureUnchanged = false;
					}
				}
				else
				{
					pressureUnchanged = false;
				}
				
				elapsedTime += Time.deltaTime;
				yield return null;
			}
			
			// Both checks are needed because the loop also exits early when targetWheel becomes
			// null.
			if(pressureUnchanged && elapsedTime > 2)
			{
				Settings.currentCar.RemoveWheel(targetWheel);
				Destroy(targetWheel.gameObject);
				targetWheel = null;
				GetComponent<HoseHandle>().DropHandle();
				SoundManager.Instance.PlaySoundAtPoint("Dackservice/Dackexplosion");
			}
			else
			{
				SoundManager.Instance.StopSound("Dackservice/Dackknarr");
			}
			
			maxInflationLimitReached = false;
		}
		
		private Vector3 GetAirPressureMeterPosition()
		{
			Vector3 wheelPosition = targetWheel.transform.position;
			// Places the meter 70 units left of and 60 units above the wheel, at z -400.
			return new Vector3(wheelPosition.x - 70, wheelPosition.y + 60, -400);
		}
	}
}
