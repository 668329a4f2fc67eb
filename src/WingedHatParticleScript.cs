/*
 * Every 0.1 seconds, shows the emitter if Owner has moved since the last check and hides it if
 * Owner has not moved or is unset.
 */
using UnityEngine;
using System.Collections;

public class WingedHatParticleScript : MonoBehaviour
{
    
    public ParticleSystem emitter;
    public Transform Owner = null;

    Vector3 lastPosition;

    IEnumerator Start()
    {
        lastPosition = new Vector3(0f, 0f, 0f);

        while(true)
        {
            if (Owner != null)
            {
                // Unity's Vector3 comparison treats positions within a tiny distance as equal, so
                // very small drifts count as standing still.
                emitter.gameObject.SetActive(Owner.position != lastPosition);

                lastPosition = Owner.position;
            }
            else
            {
                emitter.gameObject.SetActive(false);
            }

            yield return new WaitForSeconds(0.1f);
        }
    }
}
