using UnityEngine;

/// <summary>
/// How a car add-on shows its animation.
/// </summary>
public enum AddOnType
{
	unityAnimated,
	objectAnimation,
	toggleObject,
	spriteAnimation
}

/// <summary>
/// Set on an add-on prefab to say what Car.PlayAddOnAnimations and StopAddOnAnimations do with it:
/// which object is animated, how, and which sound plays.
/// </summary>
public class AddOnAnimationHelper : MonoBehaviour
{
	public AddOnType type;
	/// <summary>
	/// The object that carries the Animation, ObjectAnimator or exSpriteAnimation, or that is
	/// switched on and off.
	/// </summary>
	public GameObject targetObject;
	/// <summary>
	/// Empty for no sound.
	/// </summary>
	public string audioClipName;
	public bool loopingAudio;
	/// <summary>
	/// When false the animation keeps running after StopAddOnAnimations; only the sound stops.
	/// </summary>
	public bool stopAnimOnTransitionEnd;
}
