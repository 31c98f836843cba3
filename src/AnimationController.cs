using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Plays clips on the character's main controller animation and lets the debug keys trigger the
/// first clips.
/// </summary>
public class AnimationController : MonoBehaviour {
	
	Transform _transform;
	GameObject _gameObject;
	
	//Core Animation Components <- yup, they're called that.
	private Animation _animation;
	
	//Controllers to rig the mesh to the bone structure
	private GameObject controller;
	private Transform controllerTrans;
	
	//debug
	List<string> aClips;
	
	//object holders. There's theis object that holds ALL the character and a node
	//to get the corresponding transform and name for each body part so that we can utilize the XML data
	private GameObject body;
	private GameObject head;
	private Transform faceTrans;
	private GameObject handL;
	private GameObject handR;
	private GameObject legL;
	private GameObject legR;
	private GameObject lowerLegL;
	private GameObject lowerLegR;
	private GameObject shirt;
	private GameObject skirt;
	
	//facial parts
	private GameObject eyes;
	private GameObject earRings;
	private GameObject eyeBrows;
	private GameObject glasses;
	private GameObject headAccessories;
	private GameObject mouth;
	private GameObject neckAccessories;
	private GameObject nose;
	
	// Use this for initialization
	void Start () {
		_transform = transform;
		_gameObject = gameObject;
		
		//get the animation nodes specifically, not the transform child objects.
		_animation = GetAnimationFromAnimationNode( "ControllerMain" );
		
		DebugInit();
	}
	
	/***********************************
	 * loops through all the animations and adds them to a list to be used by the debug keyboard input.
	 * 		Not really used in this build of the game.
	 * */
	private void DebugInit()
	{
		aClips = new List<string>();
		
		// Enumerating an Animation yields one AnimationState per clip.
		foreach(AnimationState clip in _animation)
		{
			aClips.Add( clip.name );
		}
	}
	
	/***********************************
	 * Utilitiy funciton to search and retrieve the animation objects on sepcificied character controller
	 * 		@str string name of the controller node to find the proper animation object
	 *  @Return the animation object found on the specified controller node.
	 * */
	private Animation GetAnimationFromAnimationNode(string str)
	{
		Animation anim = null;
		
		
		//iterate thru all the animation nodes in the character controller until we specified, this only returns the first match, but yea yea.
		foreach( Animation a in _gameObject.GetComponentsInChildren<Animation>() )
		{
			// Matches on a name that contains the text, so the first node found in hierarchy order
			// wins, for example "ControllerMainLeft".
			if(a.gameObject.name.Contains(str))
			{
				anim = a;
				break;
			}
		}
		
		return anim;
	}
	
	public bool IsPlaying()
	{
		return _animation.isPlaying;
	}
	
	public float PlayAnimation(string animationName)
	{
		_animation.CrossFade(animationName);
		// Returns the clip length in seconds so callers can wait. An unknown name makes GetClip
		// return null and this line throw.
		return _animation.GetClip(animationName).length;
	}
	
	public float PlayAnimationDelayed(string animationName, float delay) {
		StartCoroutine(PlayAnimationDelayedRoutine(animationName, delay));
		// The returned time includes the delay, so it counts until the delayed clip ends.
		return _animation.GetClip(animationName).length + delay;
	}
	
	IEnumerator PlayAnimationDelayedRoutine(string animationName, float delay) {
		yield return new WaitForSeconds(delay);
		_animation.CrossFade(animationName);
	}
	
	//debug keyboard input
	void Update()
	{
		// Each key plays the clip at its index when the list holds it.
		if( Input.GetKeyDown(KeyCode.A) && aClips.Count > 0)
		{
			PlayAnimation(aClips[0]);
		}
		
		if( Input.GetKeyDown(KeyCode.S) && aClips.Count > 1)
		{
			PlayAnimation(aClips[1]);
		}
		
		if( Input.GetKeyDown(KeyCode.D) && aClips.Count > 2)
		{
			PlayAnimation(aClips[2]);
		}
		
		if( Input.GetKeyDown(KeyCode.F) && aClips.Count > 3)
		{
			PlayAnimation(aClips[3]);
		}
		
		if( Input.GetKeyDown(KeyCode.G) && aClips.Count > 4)
		{
			PlayAnimation(aClips[4]);
		}
		if( Input.GetKeyDown(KeyCode.H) && aClips.Count > 5)
		{
			PlayAnimation(aClips[5]);
		}
		if( Input.GetKeyDown(KeyCode.J) && aClips.Count > 6)
		{
			PlayAnimation(aClips[6]);
		}
	}
	
	/***********************************
	 * utility function to get a sub child gameObject
	 * @Param str name of the child gameObject
	 * @Return gamebject
	 * */
	private GameObject GetGameObjectNamed( string str )
	{
		GameObject go = null;

		//iterate thru all the child nodes and only return ones that are specified
		foreach( Transform t in _gameObject.GetComponent<Transform>() )
		{
			if( t.name.Equals(str) )
			{
				//obj found
				go = t.gameObject;
				
				break;
			}
		}

		return go;
	}
	
	/***********************************
	 * Instantiates the _Controllers.prefab and adds it to the rig object
	 * */
	private void SetupController()
	{
		//create controller prefab and add it to the rig gameObject;
		controller = Instantiate( Resources.Load("Character/_Controllers") ) as GameObject;
		controllerTrans = controller.transform;
		controller.transform.parent = _transform;
		
		//iterate thru all the rage constranints on the _controllers prefab
		foreach( RageConstraint rc in controller.GetComponentsInChildren<RageConstraint>() )
		{
			//find the bodypart references in the character object
			foreach( Transform t in _transform.FindChild("Character").gameObject.GetComponentsInChildren<Transform>() )
			{
				//if the ragecontraint follow/look to transform name and the bodypart name match
				//give the ragecontraint a reference to that bodypart to follow around
				if( rc.name.Replace("Controller", string.Empty).Equals( t.name ) )
				{
					rc.Follower = t.gameObject;
					break;
				}
			}
		}
	}
}
