/*
 * Places a footprint copy beside Owner every 0.1 seconds, alternating sides. It skips placing
 * prints, but keeps its timer running, while either of the player's modes is active.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StealthFootprints : MonoBehaviour
{
    public GameObject Footprint = null;
    [HideInInspector]
    public GameObject Owner = null;

    List<GameObject> Footprints = null;

    bool isLeft = false;

    // Use this for initialization
    void Start()
    {
        // The list must exist before the first LayPrint call, because LayPrint prunes it and adds
        // to it.
        Footprints = new List<GameObject>();

        LayPrint();
    }

    void LayPrint()
    {
        if (Owner != null)
        {
            if (!Player.Object.HulkMode && !Player.Object.MightyMuckActive)
            {
                GameObject newPrint = GameObject.Instantiate<GameObject>(Footprint);

                // The flag flips before the print is placed, and isLeft starts false, so the first
                // print goes on Owner's left.
                isLeft = !isLeft;

                if (isLeft)
                {
                    newPrint.transform.position = Owner.transform.position + Owner.transform.right * -0.5f;
                }
                else
                {
                    newPrint.transform.position = Owner.transform.position + Owner.transform.right * 0.5f;
                }

                // The print takes Owner's heading turned 180 degrees around the vertical axis.
                Vector3 newRot = Owner.transform.eulerAngles;
                newRot.y += 180f;
                newPrint.transform.eulerAngles = newRot;

                // Prints already gone are dropped, so the list holds only the ones still shown.
                Footprints.RemoveAll(print => print == null);
                Footprints.Add(newPrint);
            }

            // The next print is scheduled only while Owner is set. Once Owner is null, the chain
            // stops and does not restart if Owner is set again later.
            StartCoroutine(LayPrintDelay());
        }
    }

    IEnumerator LayPrintDelay()
    {
        yield return new WaitForSeconds(0.1f);
        LayPrint();
    }
}
