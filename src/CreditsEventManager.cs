using UnityEngine;
using ZENVEFEN;

/// <summary>
/// Raises ClosedCreditsEvent when the credits are closed: any tap while the game shows the
/// credits closes them. Created on first access and kept across scene loads.
/// </summary>
public class CreditsEventManager : TouchHandler
{
	public delegate void ClosedCredits();

	public event ClosedCredits ClosedCreditsEvent;

	private static CreditsEventManager reference = null;

	public static CreditsEventManager Instance
	{
		get
		{
			if (reference == null)
			{
				GameObject gameObject = new GameObject("CreditsEventManager");
				reference = gameObject.AddComponent<CreditsEventManager>();
				DontDestroyOnLoad(gameObject);
			}
			return reference;
		}
	}

	/// <summary>
	/// The state stays Credits while the switch back fades out, so the event is raised once per
	/// visit; the first tap outside the credits clears the flag again.
	/// </summary>
	private bool closedCredits = false;

	protected override void OnBeganTouch(GenericTouch touch, int fingerId)
	{
		if (GameStateManager.Instance.CurrentStateIs(GameState.Credits))
		{
			if (!closedCredits)
			{
				closedCredits = true;

				if (ClosedCreditsEvent != null)
				{
					ClosedCreditsEvent();
				}
			}
		}
		else
		{
			closedCredits = false;
		}
	}
}
