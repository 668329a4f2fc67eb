/*
 * One-shot trigger that shows its tooltip on the first entry, ignoring ids of zero or below.
 */
using UnityEngine;

public class PrologueTooltipTriggerScript : MonoBehaviour
{
    public int TooltipId = 0;

    private bool HasActivated = false;

    void OnTriggerEnter()
    {
        if (!HasActivated && this.TooltipId > 0)
        {
            this.HasActivated = true;
            Tooltip.Show(this.TooltipId, null);
        }
    }
}
