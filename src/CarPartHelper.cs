/*
 * Lists the RageSpline shapes of a car part's body for painting.
 */
using UnityEngine;

public class CarPartHelper : MonoBehaviour
    {
        public RageSpline[] bodyRageSplines;
    }
