/*
 * Floor switch that shows one of two planes and swaps which is visible on every activation.
 * DefaultsToOn picks the starting plane when the switch is set up.
 */
using UnityEngine;

public class Switch_LabFloor : CESwitch
{
    public MeshRenderer TogglePlaneOff;
    public MeshRenderer TogglePlaneOn;

    private bool hasBeenHit = false;

    public bool DefaultsToOn = false;

    #region React methods

    public override void OnActivate(GameObject source)
    {
        base.OnActivate(source);

        if (hasBeenHit == false)
        {
            hasBeenHit = true;
        }

        // Only the Off plane's enabled state decides the flip, and the On plane is always set to
        // its opposite.
        if (this.TogglePlaneOff.enabled)
        {
            this.TogglePlaneOff.enabled = false;
            this.TogglePlaneOn.enabled = true;
        }
        else
        {
            this.TogglePlaneOff.enabled = true;
            this.TogglePlaneOn.enabled = false;
        }
    }

    public override void OnInitialized()
    {
        base.OnInitialized();
        // The planes are forced into a consistent pair here, whatever state the scene left them
        // in.
        if(this.DefaultsToOn)
        {
            this.TogglePlaneOff.enabled = false;
            this.TogglePlaneOn.enabled = true;
        }
        else
        {
            this.TogglePlaneOff.enabled = true;
            this.TogglePlaneOn.enabled = false;
        }
    }

    public override void OnDestroyed()
    {
        base.OnDestroyed();
    }

    public override void OnEnterFrame()
    {
        base.OnEnterFrame();
    }

    #endregion
}
