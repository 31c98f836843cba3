/*
 * Scene-selection button that switches the game to its assigned state when touched. A static flag
 * shared by every instance lets only the first hit button act until any instance is enabled again.
 */
using UnityEngine;
using ZENVEFEN;

public class TrackSelectButton : TouchHandler
{
    private static bool trackSelected = false;

    public GameState state;

    private Collider _collider;

    protected override void Start() {
        base.Start();
        // The hit area is the first child's collider, not a collider on this object.
        _collider = transform.GetChild(0).GetComponent<Collider>();
    }

    void OnEnable()
    {
        // Since the flag is static, enabling any one button re-arms all of them.
        trackSelected = false;
    }

    protected override void OnBeganTouch(GenericTouch touch, int fingerId)
    {
        if (!trackSelected && HitButton(touch))
        {
            trackSelected = true;
            iTween.PunchScale(gameObject, new Vector3(0.3f, 0.2f, 0), 0.5f);
            SoundManager.Instance.PlaySoundAtPoint("GUI/Knapptryck_1");
            GameStateManager.Instance.SwitchToState(this.state);
        }
    }

    private bool HitButton(GenericTouch touch)
    {
        // Only the nearest collider along the ray counts, so an object in front of the button
        // blocks the press.
        Ray ray = Camera.main.ScreenPointToRay(touch.position);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit))
        {
            if (hit.collider == _collider)
            {
                return true;
            }
        }

        return false;
    }
}
