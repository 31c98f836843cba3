/*
 * On Awake, gives each RageConstraint the follower at the same index and makes it visible, so
 * followers must be at least as long as controllers.
 */
using UnityEngine;

public class MapCharacterController : MonoBehaviour
{
  public RageConstraint[] controllers;
  public GameObject[] followers;

  private void Awake()
  {
    MapControllers();
  }

  private void MapControllers()
  {
    for (var i = 0; i < controllers.Length; i++)
    {
      controllers[i].Follower = followers[i];
      controllers[i].Visible = true;
    }
  }
}
