/*
 * Scatters dirt smudges over a car's front, middle and back parts and tracks how many remain. For
 * each part, AddDirtToCarPart gives the part's Body splines temporary mesh colliders and drops
 * smudge prefabs at random points in the part's bounds. A smudge is kept only when raycasts from
 * its corners and from points along its sides all land on those body meshes, and small smudges
 * must also miss those already placed. Init must run first, since it creates the dirts list and
 * subscribes to the global dirt-removed event. That event's handler counts down and reports the
 * wash issue fixed at zero.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ZENVEFEN {
	public class DirtMaster : MonoBehaviour
	{
		public const string DIRT_NAME = "Dirt";
		private const int DIRT_SMUDGES_AMOUNT = 10;
		private const int DIRT_DETAILED_AMOUNT = 2;
		public const string CAR_BODY_MESH_NAME = "Body";
		private const int EDGE_DETECTION_SENSITIVITY = 8;
		private const float DIRT_Z = -25;
		private const float RAYCAST_DIRT_FROM_Z = -30;
		private const float RAYCAST_CARPART_FROM_Z = -20;
		private const float RAYCAST_DEPTH = 100;
		private static readonly bool COLLECT_DEBUG_DATA_FOR_GIZMOS = false;
		/// <summary>
		/// Set per part by AddDirtToCarPart, then to the total by AddDirt; OnDirtRemovedEvent
		/// decrements it.
		/// </summary>
		public int dirtCount;
		public Car attachedCar;

		/// <summary>
		/// Smudges placed so far on the part being dirtied; it only exists during AddDirtToCarPart
		/// and is read by IsOverlappingOtherDirt.
		/// </summary>
		List<Transform> _dirtTransforms;
		public List<Dirt> dirts;
		List<RageSpline> _carBodyRageSplines;
		List<RageSpline> frontBodySplines;
		List<RageSpline> middleBodySplines;
		List<RageSpline> backBodySplines;
		// Debug Data for Gizmos
		private List<Vector3> debugIntermediate = new List<Vector3>();
		private List<Vector3> debugCorner = new List<Vector3>();
		private List<Vector3> partialIntermediates = new List<Vector3>(); 

		public void Init (Car car)
		{
			attachedCar = car;
			dirts = new List<Dirt> ();
			GameController.onDirtRemovedEvent += OnDirtRemovedEvent;
		}

		void OnDestroy ()
		{
			GameController.onDirtRemovedEvent -= OnDirtRemovedEvent;
		}

		private void OnDirtRemovedEvent (Dirt dirt, Car car)
		{
			// The event is static, so every DirtMaster receives every removal; the car comparison
			// keeps only this car's smudges.
			if (car != null && this.attachedCar == car) {
				dirtCount--;
				dirts.Remove (dirt);
				Destroy (dirt.gameObject);

				Debug.Log ("Dirt left on car: " + dirtCount);
				if (dirtCount == 0) {
					// Fixed x -3 and y 105, with z 10 units along +z from the main camera.
					Vector3 pos = new Vector3 (-3, 105, Camera.main.transform.position.z + 10);
					IssueManager.ReportIssueFixed (IssueType.WashCar, pos, default(Vector3), true);
				}
			}
		}
	
		/**
         * Enables Colliders for all dirt spots on car
         */
		public void EnableDirtColliders ()
		{
			for (int i = 0; i < dirts.Count; i++) {
				dirts [i].EnableCollider ();
			}
		}
		/**
         * Disables Colliders for all dirt spots on car
         */
		public void DisableDirtColliders ()
		{
			for (int i = 0; i < dirts.Count; i++) {
				dirts [i].DisableCollider ();
			}
		}
		
		private RaycastHit RaycastCarPart (Vector3 worldPos)
		{
			// Starts at z -20, so smudges at DIRT_Z (-25) lie behind the ray's origin as it
			// travels +z, and it reaches the car body instead.
			worldPos.z = RAYCAST_CARPART_FROM_Z;
			RaycastHit raycastHit;
			// On a miss the RaycastHit stays default with a null collider, which callers test.
			Physics.Raycast (worldPos, Vector3.forward, out raycastHit, RAYCAST_DEPTH);
			return raycastHit;
		}
		
		public RaycastHit RaycastDirt (Vector3 worldPos)
		{
			// Starts at z -30, in front of the smudge layer, so this ray can hit dirt colliders.
			worldPos.z = RAYCAST_DIRT_FROM_Z;
			RaycastHit raycastHit;
			Physics.Raycast (worldPos, Vector3.forward, out raycastHit, RAYCAST_DEPTH);
			return raycastHit;
		}
		
		private bool IsPointOnACarPart (Vector3 worldPos, GameObject[] carBodyObjects)
		{
			bool isOnCarPart = false;
			RaycastHit raycastHit = RaycastCarPart (worldPos);
			if (raycastHit.collider != null) { // If Hit Something
				
				for (int i = 0; i < carBodyObjects.Length; i++) {
					// Membership is by object reference, so a Body mesh outside the given array
					// does not count.
					if (raycastHit.collider.gameObject == carBodyObjects [i]) {
						isOnCarPart = true;
						break;	
					}
				}
				
			}
			return isOnCarPart;
		}

		public void CreateCarPartBodyColliders ()
		{
			frontBodySplines = CreateCarPartBodyCollider (attachedCar.GetCarPart (CarPartType.Front));
			middleBodySplines = CreateCarPartBodyCollider (attachedCar.GetCarPart (CarPartType.Middle));
			backBodySplines = CreateCarPartBodyCollider (attachedCar.GetCarPart (CarPartType.Back));
		}
		
		public void DestroyCarPartBodyColliders ()
		{
			DestroyCarPartBodyCollider (frontBodySplines);
			DestroyCarPartBodyCollider (middleBodySplines);
			DestroyCarPartBodyCollider (backBodySplines);
		}
		
		
		private List<RageSpline> CreateCarPartBodyCollider (CarPart carPart)
		{
			List<RageSpline> carPartBodySplines = new List<RageSpline> ();
			// Creating Colliders for the body
			if (carPart != null) {
				RageSpline[] bodySplines = carPart._gameObject.GetComponentsInChildren<RageSpline> ();
				for (int i = 0; i < bodySplines.Length; i++) {
					// Only children named exactly Body get a mesh collider; a null part yields an
					// empty list.
					if (bodySplines [i].name.Equals (CAR_BODY_MESH_NAME)) {
						bodySplines [i].SetPhysics (RageSpline.Physics.MeshCollider);
						bodySplines [i].LockPhysicsToAppearence = true;
						bodySplines [i].colliderZDepth = 15;
						bodySplines [i].RefreshMesh ();
						carPartBodySplines.Add (bodySplines [i]);
					}
				}
			}
			return carPartBodySplines;
		}
		
		private void DestroyCarPartBodyCollider (List<RageSpline> carPartBodySplines)
		{
			for (int i = 0; i < carPartBodySplines.Count; i++) {
				// Undoes the settings applied in CreateCarPartBodyCollider, so body colliders
				// exist only while smudges are being placed.
				carPartBodySplines [i].SetPhysics (RageSpline.Physics.None);
				carPartBodySplines [i].LockPhysicsToAppearence = false;
				carPartBodySplines [i].colliderZDepth = 100;
				carPartBodySplines [i].RefreshMesh ();
			}
			carPartBodySplines = null;
		}
		
		/**
         * Add Dirt on CarPart
         */
		public void AddDirtToCarPart (CarPartType type)
		{
			_dirtTransforms = new List<Transform> ();
			
			CarPart carPart = attachedCar.GetCarPart (type);
			
			List<RageSpline> carPartBodySplines = CreateCarPartBodyCollider (carPart);
			
			// LOGIC FOR SMART DIRTY
			GameObject[] carBodyObjects = new GameObject[carPartBodySplines.Count];
			for (int i = 0; i < carBodyObjects.Length; i++) {
				carBodyObjects [i] = carPartBodySplines [i].gameObject;
			}
			
			// Collider.bounds is empty while a collider is disabled, so the part's collider is
			// switched on just around the bounds read.
			carPart.collider.enabled = true;
			Bounds carPartBounds = carPart._gameObject.GetComponent<BoxCollider> ().bounds;
			carPart.collider.enabled = false;
			
			// logic to make sure that Dirt isn't added where they are not supposed to be
			for (int i = 0; i < DIRT_SMUDGES_AMOUNT; i++) {
				// Integer Random.Range excludes the maximum, so each of these ten attempts picks
				// Dirt1 or Dirt2.
				string name = DIRT_NAME + UnityEngine.Random.Range (1, 3);

				GameObject newDirtSmudge = Instantiate (Resources.Load ("Wash/" + name)) as GameObject;
				// Replaces the (Clone) name so it still ends in the prefab number that IsOnCar
				// tests.
				newDirtSmudge.name = name;
				Transform newDirtTrans = newDirtSmudge.transform;

				// A failed smudge is not retried here, so a part ends up with anywhere from 0 to
				// 20 smudges.
				bool isPlaced = PlaceAtValidPointInBounds (carPart, newDirtTrans, carPartBounds, carBodyObjects);
				if (isPlaced) {
					Dirt newDirt = newDirtSmudge.AddComponent<Dirt>();
					newDirt.dirtMasterRef = this;
					dirts.Add (newDirt);

					newDirtTrans.parent = carPart._transform;
					_dirtTransforms.Add (newDirtTrans);
				} else {
					Destroy (newDirtSmudge); // Destroyed Failed Dirt
				}
			}
			
			// The small smudges come after the big ones, so their overlap test sees every big
			// smudge already placed on this part.
			for (int i = 0; i < DIRT_SMUDGES_AMOUNT; i++) {
				// Odd i gives Dirt4 and even i Dirt5, so ten attempts make five of each.
				string name = DIRT_NAME + (i % 2 != 0 ? 4 : 5);

				GameObject newDirtSmudge = Instantiate (Resources.Load ("Wash/" + name)) as GameObject;
				newDirtSmudge.name = name;
				Transform newDirtTrans = newDirtSmudge.transform;

				bool isPlaced = PlaceAtValidPointInBounds (carPart, newDirtTrans, carPartBounds, carBodyObjects);
				if (isPlaced) {
					Dirt newDirt = newDirtSmudge.AddComponent<Dirt>();
					newDirt.dirtMasterRef = this;
					dirts.Add (newDirt);

					newDirtTrans.parent = carPart._transform;
					_dirtTransforms.Add (newDirtTrans);
				} else {
					Destroy (newDirtSmudge); // Destroyed Failed Dirt
				}
			}
			// Counts this part alone; AddDirt later replaces it with the total across all parts.
			dirtCount = _dirtTransforms.Count;
			_dirtTransforms = null;
			DestroyCarPartBodyCollider (carPartBodySplines);
		}

		private bool PlaceAtValidPointInBounds (CarPart carPart, Transform newDirtTrans, Bounds carPartBounds, GameObject[] carBodyObjects)
		{
			GameObject carPartObjectHit;
			bool isOnCarBody = false;
			int maxPossibleRetries = 20;
			// Every try uses up a retry, a hit on some "Body" whose full check fails as well.
			while (maxPossibleRetries > 0 && !isOnCarBody) { // Try to find a point to allow to go through
				
				// x and y are uniform within the part's bounds, and z is fixed at the smudge
				// layer.
				newDirtTrans.position = new Vector3 (UnityEngine.Random.Range (carPartBounds.min.x, carPartBounds.max.x),
												  UnityEngine.Random.Range (carPartBounds.min.y, carPartBounds.max.y), DIRT_Z);
				// Rotate adds to the current rotation, so each retry turns the smudge further by a
				// random angle instead of resetting it.
				newDirtTrans.Rotate (new Vector3 (0, 0, UnityEngine.Random.Range (-180f, 180f)));
				
				// Raycast to find out the object the random point is on
				RaycastHit carPartHit = RaycastCarPart (newDirtTrans.position);
				
				if (carPartHit.collider != null) { // Hit Something
					carPartObjectHit = carPartHit.collider.gameObject;
					// A cheap name test on the single hit under the pivot comes first, so
					// IsOnCar's many raycasts run only for candidates that pass it.
					if (carPartObjectHit.name == DirtMaster.CAR_BODY_MESH_NAME) { // Something on Car-body
						
						isOnCarBody = IsOnCar (newDirtTrans, carBodyObjects);
						
						if (isOnCarBody) { // Just double check if it really is on CarBody
							break; // We have a valid point
						}
						maxPossibleRetries--;
					} else {
						maxPossibleRetries--;
					}
				} else {
					maxPossibleRetries--;
				}
			}
			// On false the smudge is left at its last tried position, and the caller destroys it.
			return isOnCarBody;
		}
		
		/**
         * Add Dirt to Car (for now add smudge and dirt on all car parts)
         */
		public void AddDirt ()
		{
			
			AddDirtToCarPart (CarPartType.Front);
			AddDirtToCarPart (CarPartType.Middle);
			AddDirtToCarPart (CarPartType.Back);
			
			// Example: if 18, 20 and 15 smudges land on front, middle and back, dirtCount is 53.
			dirtCount = dirts.Count;
		}
		
		/**
         * Gives intermediate test points between two points
         */
		private Vector3[] GetEdgeIntermediateTestPoints (Vector3 fromPoint, Vector3 toPoint)
		{
			// Sensitivity 8 cuts the segment into eighths and gives seven interior points; from
			// (0,0,0) to (8,0,0) they are x = 1 through 7, and neither end is included.
			Vector3[] intermediates = new Vector3[EDGE_DETECTION_SENSITIVITY - 1]; // -1 because there is one point already on from
			float distanceBetweenPoints = Vector3.Distance (fromPoint, toPoint);
			Vector3 dirBetweenPoints = Vector3.Normalize (toPoint - fromPoint);

			float distanceBetweenTestPoints = distanceBetweenPoints / EDGE_DETECTION_SENSITIVITY;
			// Making Intermediates
			for (int i = 0; i < intermediates.Length; i++) {
				intermediates [i] = fromPoint + (dirBetweenPoints * distanceBetweenTestPoints * (i + 1));
			}
			return intermediates;
		}

		private bool IsEdgeIntermediatePointsOnCarPart (Vector3 fromPoint, Vector3 toPoint, GameObject[] carBodyParts)
		{
			Vector3[] intermediates = GetEdgeIntermediateTestPoints (fromPoint, toPoint);
			// Test intermediates
			for (int i = 0; i < intermediates.Length; i++) {
				// Returns at the first point not over a listed body mesh, so later points are not
				// raycast.
				if (!IsPointOnACarPart (intermediates [i], carBodyParts)) {
					return false;
				}
			}
			if (COLLECT_DEBUG_DATA_FOR_GIZMOS) {
				partialIntermediates.AddRange (intermediates);
			}
			return true;
		}
		
		private bool IsOnCar (Transform newDirtTrans, GameObject[] carBodyObjects)
		{
			bool isOnCarBody = true;
			// Corners are the smudge mesh's own vertices moved into world space; the side checks
			// below read indices 0 to 3, so the mesh needs at least four vertices.
			Mesh mesh = newDirtTrans.GetComponent<MeshFilter> ().mesh;
			Vector3[] vertices = mesh.vertices;
			for (int i = 0; i < vertices.Length && isOnCarBody; i++) {
				vertices [i] = newDirtTrans.TransformPoint (vertices [i]);
				isOnCarBody = IsPointOnACarPart (vertices [i], carBodyObjects);
			}
			
			if (isOnCarBody) {
				// Ensure small dirts ain't overlapping with big dirts to make it look realistic
				if (newDirtTrans.name.EndsWith ("4") || newDirtTrans.name.EndsWith ("5")) {
					isOnCarBody = !IsOverlappingOtherDirt (newDirtTrans);
				}
			}
			
			if (isOnCarBody) { // Check now, if the corners are on the edge-break between CarParts
				// Vertices 0 and 3 are each paired with 1 and 2, walking the four sides; this
				// rejects a smudge whose corners all sit on body meshes while one side crosses a
				// gap between them.
				isOnCarBody = IsEdgeIntermediatePointsOnCarPart (vertices [0], vertices [1], carBodyObjects)
					&& IsEdgeIntermediatePointsOnCarPart (vertices [0], vertices [2], carBodyObjects)
					&& IsEdgeIntermediatePointsOnCarPart (vertices [3], vertices [1], carBodyObjects)
					&& IsEdgeIntermediatePointsOnCarPart (vertices [3], vertices [2], carBodyObjects);
			}
			
			// Debugging for Gizmos
			if (COLLECT_DEBUG_DATA_FOR_GIZMOS) {
				if (isOnCarBody) {
					debugCorner.AddRange (vertices);
					debugIntermediate.AddRange (partialIntermediates);
				}
				partialIntermediates = new List<Vector3> ();
			}
			
			return isOnCarBody;
		}
		
		/**
         * Check if dirt overlaps with other dirt
         */
		private bool IsOverlappingOtherDirt (Transform newDirtTrans)
		{
			bool doesItOverlap = false;
			if (_dirtTransforms.Count > 0) {
				for (int i = 0; i < _dirtTransforms.Count; i++) {
					// Compares world-space axis-aligned boxes, so a rotated smudge is judged by
					// the box that encloses it.
					BoxCollider dirt = _dirtTransforms [i].GetComponent<BoxCollider> ();
					BoxCollider newDirt = newDirtTrans.GetComponent<BoxCollider> ();
					if (dirt.bounds.Intersects (newDirt.bounds)) {
						doesItOverlap = true;
						break;
					}
				}
			}
			return doesItOverlap;
		}
	}
}
