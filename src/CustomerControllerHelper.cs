/*
 * Holds the RageConstraint components of the customer controller prefab, one for each body, arm,
 * finger and face part. Customer.SetupController sets each constraint's Follower to the matching
 * generated part and then destroys this component.
 */
using UnityEngine;

public class CustomerControllerHelper : MonoBehaviour
{
    public RageConstraint main;

    public RageConstraint body;
    
    /// <summary>
    /// handL follows the whole hand object and handL2 follows its nested HandL transform. The right
    /// side mirrors this.
    /// </summary>
    public RageConstraint handL;
    public RageConstraint lowerArmL;
    public RageConstraint handL2;
    public RageConstraint finger1L;
    public RageConstraint finger2L;
    public RageConstraint finger3L;
    public RageConstraint fingerThumbL;

    public RageConstraint handR;
    public RageConstraint lowerArmR;
    public RageConstraint handR2;
    public RageConstraint finger1R;
    public RageConstraint finger2R;
    public RageConstraint finger3R;
    public RageConstraint fingerThumbR;
    
    public RageConstraint head;

    public RageConstraint face;

    public RageConstraint eyeBrow;
    public RageConstraint eyeBrowL;
    public RageConstraint eyeBrowR;

    public RageConstraint eyeGroupL;
    public RageConstraint pupilL;

    public RageConstraint eyeGroupR;
    public RageConstraint pupilR;

    public RageConstraint glasses;
    public RageConstraint headAccessories;

    public RageConstraint mouth;
    public RageConstraint nose;

    public RageConstraint neckAccessories;
}
