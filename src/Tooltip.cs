/*
 * Shows one of eight tooltip panels chosen by an id, with a localized text picked by the id and
 * the control scheme; the panel slides in from the right and slides out on tap. Show stores the id
 * and dismiss handler in static fields before creating the prefab, and OnAwake reads them, so Show
 * is the entry point. Only one tooltip exists at a time: a second Show keeps tapping the current
 * one until it is gone, then shows the new one. Exit runs the dismiss handler after the slide-out,
 * then destroys the tooltip.
 */
using System.Collections;
using Norvelia.Core.Client.Utilities;
using UnityEngine;

public class Tooltip : BaseMenu
{
    public enum PreviewTypes
    {
        Challenge = 0,
        Enemy = 1,
        Item = 2,
        Obstacle = 3
    }

    public GameObject ContentPanel;

    public GameObject Tooltip1;
    public GameObject Tooltip2;
    public GameObject Tooltip3;
    public GameObject Tooltip4;
    public GameObject Tooltip5;
    public GameObject Tooltip6;
    public GameObject Tooltip7;
    public GameObject Tooltip8;

    private bool isReady;

    private bool isDrawing;

    /// <summary>
    /// Passed from Show to the new instance's OnAwake; it is static because no instance exists yet
    /// when it is set.
    /// </summary>
    private static int cachedId;

    /// <summary>
    /// Read when the current tooltip exits; a queued Show only overwrites it after the old tooltip
    /// is destroyed, so each handler is called for its own tooltip.
    /// </summary>
    private static System.Action onDismissed;

    /// <summary>
    /// Set in OnAwake; once the object is destroyed, Unity's overloaded == makes it compare equal
    /// to null, which tells Show the slot is free.
    /// </summary>
    private static Tooltip instance;

    public static void Show(int id, System.Action onDismissedHandler = null)
    {
        if (instance != null)
        {
            // Each run taps the open tooltip. The tap does nothing until its slide-in has
            // finished, then starts its exit. Once that tooltip is destroyed, the callback
            // re-enters Show with the same arguments.
            ThreadedDelegate.ExecuteUpdateLoop(() => 
            {
                if (instance != null)
                { 
                    instance.OnTapped();
                    return true;
                }

                Show(id, onDismissedHandler);
                return false;
            });
            return;
        }

        onDismissed = onDismissedHandler;
        cachedId = id;
        Instantiate(Resources.Load<GameObject>("UI/Tooltip"));
    }

	protected override void OnAwake()
    {
        instance = this;
        // The PathDrawing scheme picks the drawing text variant. Ids 5 and 8 use the same text for
        // both schemes.
        isDrawing = Player.Data.ControlScheme == (int)CritterEscape.ControlSchemes.PathDrawing;

        // Exactly one panel is active for ids 1 to 8; any other id hides them all and leaves
        // stringId at 0.
        Tooltip1.SetActive(cachedId == 1);
        Tooltip2.SetActive(cachedId == 2);
        Tooltip3.SetActive(cachedId == 3);
        Tooltip4.SetActive(cachedId == 4);
        Tooltip5.SetActive(cachedId == 5);
        Tooltip6.SetActive(cachedId == 6);
        Tooltip7.SetActive(cachedId == 7);
        Tooltip8.SetActive(cachedId == 8);

        // The search comes after the SetActive calls because GetComponentInChildren skips inactive
        // objects by default, so a label inside a hidden panel isn't returned.
        LocalizedText label = gameObject.GetComponentInChildren(typeof(LocalizedText)) as LocalizedText;
        int stringId = 0;

        switch (cachedId)
        {
            case 1:
                if (isDrawing)
                {
                    stringId = 177;
                }
                else
                {
                    stringId = 156;
                }
                break;
            case 2:
                if (isDrawing)
                {
                    stringId = 76;
                }
                else
                {
                    stringId = 143;
                }
                break;
            case 3:
                if (isDrawing)
                {
                    stringId = 144;
                }
                else
                {
                    stringId = 155;
                }
                break;
            case 4:
                if (isDrawing)
                {
                    stringId = 83;
                }
                else
                {
                    stringId = 152;
                }
                break;
            case 5:
                stringId = 146;
                break;
            case 6:
                if (isDrawing)
                {
                    stringId = 147;
                }
                else
                {
                    stringId = 151;
                }
                break;
            case 7:
                if (isDrawing)
                {
                    stringId = 145;
                }
                else
                {
                    stringId = 149;
                }
                break;
            case 8:
                stringId = 150;
                break;
        }

        label.SetSource(stringId);

        // Starts 1200 to the right, the same x that Exit slides back to.
        ContentPanel.transform.localPosition = Vector3.right * 1200f;
    }

    private IEnumerator Start()
    {
        // Waits one frame before starting the slide-in.
        yield return null;
        
        LeanTween.moveLocalX(ContentPanel.gameObject, 0f, 0.50f).setEase(LeanTweenType.easeOutBack);

        yield return new WaitForSeconds(0.50f);

        isReady = true;
    }

    private IEnumerator Exit()
    {
        LeanTween.moveLocalX(ContentPanel.gameObject, 1200f, 0.50f).setEase(LeanTweenType.easeInBack);

        yield return new WaitForSeconds(0.50f);

        if (onDismissed != null)
        {
            onDismissed();
        }

        Destroy(gameObject);
    }

    /// <summary>
    /// Taps are ignored until the slide-in ends and after the first accepted tap, so Exit starts
    /// only once per tooltip.
    /// </summary>
    public void OnTapped()
    {
        if (!isReady)
        {
            return;
        }

        isReady = false;

        StartCoroutine(Exit());
    }
}
