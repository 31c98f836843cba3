/*
 * Handles the fuel pump the same way as the charging pump, but with the fuel cap, a fuel tank
 * meter and the LowOnGas issue. During refuelling the car fills its own tank and the meter only
 * shows the value it gets back.
 */
using UnityEngine;

namespace ZENVEFEN
{
	public class GasPump : Pump 
	{
		private FuelTankMeter fuelTankMeter;
		private bool handlePicked;
		private Vector3 dockingPoint;
		private bool issueWasReported;
		
		public override void Start()
		{
			base.Start();
		}
		
		public override void OnPickedUpHandle()
		{
			if(Settings.currentCar != null)
			{
				Settings.currentCar.OpenFuelCap(true);
			}
			SoundManager.Instance.PlaySound("Pumpstationen/Bensin_tomgang", true);
		}
		
		public override void OnReleasedHandle ()
		{	
			if(Settings.currentCar != null)
			{
				Settings.currentCar.OpenFuelCap(false);
			}
			SoundManager.Instance.StopSound("Pumpstationen/Bensin_tomgang");
			SoundManager.Instance.StopSound("Pumpstationen/Bensin_tanka");
		}
		
		public override void OnDockingRoutineStarted ()
		{
			// Sound
			SoundManager.Instance.PlaySound("Pumpstationen/Bensin_tanka", true);
			
			// The meter starts from the car's current gas amount, and the reported flag is reset
			// for each docking.
			GameObject fuelTank = Instantiate(Resources.Load("PumpingStation/FuelTankMeter")) as GameObject;
			fuelTank.transform.position = GetFuelTankMeterPosition();
			fuelTankMeter = fuelTank.GetComponent<FuelTankMeter>();
			fuelTankMeter.SetStartValue(Settings.currentCar.GetAmountOfGasInTank());
			issueWasReported = false;
		}

		public override void OnDockingRoutineUpdate ()
		{
			if(fuelTankMeter.IsUp())
			{
				// RefillGasTank updates the car and returns its new level, which the meter then
				// displays.
				fuelTankMeter.UpdateMeter(Settings.currentCar.RefillGasTank());
				
				if(fuelTankMeter.IsFullEnough())
				{
					if(IssueManager.IsThisAnIssue( IssueType.LowOnGas ))
					{
						// The fixed-issue marker sits at the fuel cap, 100 units in front of the
						// main camera on z.
						IssueManager.ReportIssueFixed(IssueType.LowOnGas, new Vector3(dockingPoint.x, dockingPoint.y , Camera.main.transform.position.z + 100), default(Vector3), true);
						issueWasReported = true;
					}
				}
			}
		}
		
		public override void OnDockingRoutineEnded()
		{
			// Sound
			SoundManager.Instance.StopSound("Pumpstationen/Bensin_tanka");
			if(handlePicked)
			{
				SoundManager.Instance.PlaySound("Pumpstationen/Bensin_tomgang", true);
			}
			
			// A happy reaction needs three things: no LowOnGas fix was reported this docking, the
			// tank is full enough, and a customer is present.
			if(!issueWasReported && fuelTankMeter.IsFullEnough() && Settings.currentCustomer != null)
				Settings.gameController.ThrowReactionEvents(CustomerReactionEvent.Happy);
			
			fuelTankMeter.Disappear(true);
			fuelTankMeter = null;
		}
		
		public override bool IsAtDockingPoint(Vector3 position)
		{
			if(Settings.currentCar != null)
			{
				dockingPoint = Vector3.zero;
				// Caches the cap position, which the meter and issue marker read after docking
				// starts.
				if(Settings.currentCar.GetFuelCapPosition(out dockingPoint))
				{
					Vector3 difference = dockingPoint - position;
					// Only x and y count toward the 30-unit docking radius.
					float distance = Mathf.Sqrt(difference.x * difference.x + difference.y * difference.y);
					
					if(distance < 30f)
					{
						return true;
					}
				}
			}
			return false;
		}
		
		private Vector3 GetFuelTankMeterPosition()
		{
			// Places the meter 40 units above the fuel cap at z -300.
			return new Vector3(dockingPoint.x, dockingPoint.y + 40, -300f);
		}
	}
}
