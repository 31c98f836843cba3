/*
 * Keeps a line of waiting cars, each with a random customer seated inside, in the list
 * waitingCars, where the car at index i sits at slot positions[i]. Start registers the queue in
 * Settings and fills every slot. GetFirstInLine takes the front car out of the line. UpdateQueue
 * and ReturnCurrentCarToQueue put the current non-custom car back at the front, clear
 * Settings.currentCar and Settings.currentCustomer, and re-seat the cars in their slots;
 * UpdateQueue also slides them in with engine sound and wheel spin. EnqueueNewCar appends a new
 * car at the last slot.
 */
using System.Collections.Generic;
using System.Collections;
using Holoville.HOTween.Plugins;
using Holoville.HOTween.Core;
using Holoville.HOTween;
using UnityEngine;

namespace ZENVEFEN
{
    /// <summary>
    /// This script handles the line of cars waiting for basic repair (not unique missions)
    /// </summary>
    public class CustomerQueue:MonoBehaviour
    {
        /// <summary>
        /// The number of slots sets the queue length, and InitQueue creates one car per slot.
        /// </summary>
        public Transform[] positions;
        
        private List<Car> waitingCars;

        private int queueLength = 0;
        
        void Start()
        {
            Settings.customerQueue = this;
            InitQueue();
        }
        
        public void InitQueue()
        {
            waitingCars = new List<Car>();

            queueLength = positions.Length;
            Car newCar;
            Customer cust;
            for (int i = 0; i < queueLength; i++)
            {
                newCar = Settings.vehicleFactory.CreateRandomCarFromDatabase();
                cust = Settings.customerFactory.CreateRandomCustomerFromDatabase();
                // The customer rides in the car's frame. The offset can only be added after
                // assembly, because assembly creates controllerTrans.
                cust.transform.parent = newCar.frame;
                cust.controllerTrans.localPosition += Customer.CUSTOMER_IN_CAR_OFFSET;
                newCar.transform.parent = positions[i];

                // Zeroes position and rotation and sets unit scale relative to the slot, so the
                // car sits exactly on it.
                ResetTransform(newCar.transform);
                waitingCars.Add(newCar);
            }
        }

        public void UpdateQueue()
        {
            //currently not handling mission cars
            bool currentCarIsFixed = (Settings.currentCar != null)&&(!Settings.currentCar.IsCustomCar());

            // When there is no current car, or it is a custom car, nothing is returned to the
            // line, but the waiting cars are still re-seated below.
            if(currentCarIsFixed)
            {
                //record current issues to car
                Settings.currentCar.UpdateIssues();
                // The issues are stored on the car before the shared IssueManager is reset.
                IssueManager.Reset();

                //put car back in line (first place to start over from beginning)
                waitingCars.Insert(0,Settings.currentCar);
                Settings.currentCar = null;
                Settings.currentCustomer = null;

                // The returned car is now at index 0, so its running sound plays for half a
                // second.
                StartCoroutine(EngineSoundRoutine(0.5f,waitingCars[0].carEngine));
            }

            //move all waiting cars into line
            for (int i = 0; i < positions.Length; i++)
            {
                // Every slot index must exist in the list, so the line must hold at least
                // positions.Length cars. Cars beyond that count keep their current parent.
                waitingCars[i].transform.parent = positions[i];
                ResetTransform(waitingCars[i].transform);

                if (currentCarIsFixed)
                {
                    // Starts are staggered: car 0 at 0 s, car 1 at 0.15 s, car 3 at 0.45 s.
                    float waitTime = i * 0.15f;
                    // The start point is 110 units along the slot's right vector, in world space.
                    Vector3 target = positions[i].position + positions[i].right*110f;

                    // A From tween starts at target and ends at the position just reset, so each
                    // car slides in from the right over one second.
                    HOTween.From(waitingCars[i].transform, 1, new TweenParms().Prop("position", target).Ease(EaseType.EaseInOutSine).Delay(waitTime));

                    // The wheels use the same duration and delay, so they turn while the car
                    // slides.
                    AnimateWheels(1f, waitTime, waitingCars[i]);
                }
            }
        }

        public void ReturnCurrentCarToQueue()
        {
            bool currentCarIsFixed = (Settings.currentCar != null) && (!Settings.currentCar.IsCustomCar());

            // Returns the car the same way as UpdateQueue, but the cars snap into their slots with
            // no animation or sound, and nothing moves when no car is returned.
            if (currentCarIsFixed)
            {
                //record current issues to car
                Settings.currentCar.UpdateIssues();
                IssueManager.Reset();
                
                //put car back in line (first place to start over from beginning)
                waitingCars.Insert(0, Settings.currentCar);
                Settings.currentCar = null;
                Settings.currentCustomer = null;
                
                //move all waiting cars into line
                for (int i = 0; i < positions.Length; i++)
                {
                    waitingCars[i].transform.parent = positions[i];
                    ResetTransform(waitingCars[i].transform);
                }
            }
        }
        
        private void AnimateWheels(float duration, float delay, Car targetCar)
        {
            if (targetCar != null)
            {
                Transform[] wheels = targetCar.GetWheelTransforms();
                // Negated, this adds 360 degrees about Z, one full wheel turn per slide.
                Vector3 wheelRoll = -Vector3.forward * 360f;

                for (int i = 0; i < wheels.Length; i++)
                {
                    // The third Prop argument, true, makes the tween relative, adding the rotation
                    // to each wheel's current one.
                    Tweener roller = HOTween.To(wheels[i],duration, new TweenParms().Prop("localRotation", -wheelRoll, true).Ease(EaseType.EaseInOutSine).Delay(delay));
                    roller.Play();
                }
            }
        }

        public IEnumerator EngineSoundRoutine(float duration, CarEngine carEngine)
        {
            // Time is summed each frame from deltaTime, and then the running sound fades out. For
            // example, a duration of 0.5 at 60 frames per second ends after about 30 frames.
            float elapsedTime = 0f;
            
            SoundManager.Instance.PlaySound(carEngine.GetRunningSound(), false, 1f);
            while(elapsedTime < duration)
            {
                yield return null;
                elapsedTime += Time.deltaTime;
            }

            SoundManager.Instance.FadeOutSound(carEngine.GetRunningSound());
        }

        
        public Car GetFirstInLine()
        {
            // Throws if the line is empty. The car is detached and its transform reset, which with
            // no parent places it at the world origin.
            Car first = waitingCars[0];
            first.transform.parent = null;
            ResetTransform(first.transform);
            waitingCars.RemoveAt(0);
            return first;
        }
        
        
        public void EnqueueNewCar()
        {
            Car newCar = Settings.vehicleFactory.CreateRandomCarFromDatabase();
            Customer cust = Settings.customerFactory.CreateRandomCustomerFromDatabase();
            cust.transform.parent = newCar.frame;
            cust.controllerTrans.localPosition += Customer.CUSTOMER_IN_CAR_OFFSET;
            // The new car goes after the existing cars in the list. UpdateQueue later re-seats and
            // resets every car within slot range.
            newCar.transform.parent = positions[queueLength-1];
            waitingCars.Add(newCar);
        }
        
        /// <summary>
        /// These are local values, so the result depends on the current parent.
        /// </summary>
        private void ResetTransform(Transform trans)
        {
            trans.localPosition = Vector3.zero;
            trans.localRotation = Quaternion.identity;
            trans.localScale = Vector3.one;
        }
    }
}
