/*
 * Handles the charging-cord pump. Picking up the handle opens the car's socket cap and starts the
 * idle loop. IsAtDockingPoint caches the plug position, and docking start later uses it to place a
 * battery meter seeded with the car's charge. Each update writes the meter reading into the car
 * and reports a LowCharge issue fixed once the charge is high enough. Docking end removes the
 * meter and may trigger a happy customer reaction.
 */
using UnityEngine;
using ZENVEFEN;

public class ElectricityPump : Pump 
{
	private BatteryChargeMeter batteryMeter;
	private bool handlePicked;
	private Vector3 dockingPoint;
	private bool issueWasReported;		
	
	public override void Start()
	{
		base.Start();
	}
	
	// Electric cord handling
	public override float CalculateHoseLength(Transform[] hoseSegments)
	{
		// The middle segment's y scale times the segment count gives the length. For example, 10
		// segments with index 5 at scale 12 give 120.
		return hoseSegments[hoseSegments.Length / 2].localScale.y * hoseSegments.Length;
	}
	
	public override void OnPickedUpHandle()
	{
		if(Settings.currentCar != null)
		{
			Settings.currentCar.OpenSocketCap(true);
		}
		SoundManager.Instance.PlaySound("Pumpstationen/El_tomgang", true);
	}
	
	public override void OnReleasedHandle ()
	{			
		if(Settings.currentCar != null)
		{
			Settings.currentCar.OpenSocketCap(false);
		}
		SoundManager.Instance.StopSound("Pumpstationen/El_tomgang");
		SoundManager.Instance.StopSound("Pumpstationen/El_tanka");
	}
	
	public override void OnDockingRoutineStarted ()
	{
		// Sound
		SoundManager.Instance.PlaySound("Pumpstationen/El_tanka", true);
		
		GameObject batteryMeterObject = Instantiate(Resources.Load("PumpingStation/BatteryChargeMeter")) as GameObject;
		batteryMeterObject.transform.position = GetBatteryChargeMeterPosition();
		batteryMeter = batteryMeterObject.GetComponent<BatteryChargeMeter>();
		// The meter starts from the car's current charge, and the reported flag is reset so each
		// docking is judged on its own.
		batteryMeter.SetStartValue(Settings.currentCar.GetBatteryCharge());
		issueWasReported = false;
	}

	public override void OnDockingRoutineUpdate ()
	{
		// While the meter is not up, the car's charge is left untouched. Once it is up, the meter
		// drives the car's charge level, not the reverse.
		if(batteryMeter.IsUp())
		{
			Settings.currentCar.SetBatteryChargeLevel(batteryMeter.UpdateMeter());
			
			if(batteryMeter.IsChargedEnough())
			{
				if(IssueManager.IsThisAnIssue( IssueType.LowCharge ))
				{
					// The fixed-issue marker sits at the plug, one unit in front of the main
					// camera on z.
					IssueManager.ReportIssueFixed(IssueType.LowCharge, new Vector3(dockingPoint.x, dockingPoint.y , Camera.main.transform.position.z + 1), default(Vector3), true);
					issueWasReported = true;
				}
			}
		}
	}
	
	public override void OnDockingRoutineEnded()
	{
		// Sound
		SoundManager.Instance.StopSound("Pumpstationen/El_tanka");
		if(handlePicked)
		{
			SoundManager.Instance.PlaySound("Pumpstationen/El_tomgang", true);
		}
		
		// A happy reaction needs three things: the battery is charged enough, no LowCharge fix was
		// reported during this docking, and a customer is present.
		if(batteryMeter.IsChargedEnough() && !issueWasReported && Settings.currentCustomer != null)
			Settings.gameController.ThrowReactionEvents(CustomerReactionEvent.Happy);
		
		batteryMeter.Disappear(true);
		batteryMeter = null;
	}
	
	public override bool IsAtDockingPoint(Vector3 position)
	{
		if(Settings.currentCar != null)
		{
			dockingPoint = Vector3.zero;
			// This stores the plug position in dockingPoint, which both the meter placement and
			// the issue marker read later. IsAtDockingPoint must therefore succeed before docking
			// starts.
			if(Settings.currentCar.GetElectricChargerPlugPosition(out dockingPoint))
			{
				Vector3 difference = dockingPoint - position;
				// Only x and y count. For example, an offset of (18, 24) gives exactly 30, which
				// is not docked.
				float distance = Mathf.Sqrt(difference.x * difference.x + difference.y * difference.y);
				
				if(distance < 30f)
				{
					return true;
				}
			}
		}
		return false;
	}

	private Vector3 GetBatteryChargeMeterPosition()
	{
		// Places the meter 40 units above the plug at z -300.
		return new Vector3(dockingPoint.x, dockingPoint.y + 40, -300f);
	}
}
