/*
 * Destroys its own GameObject half a second after starting, so each footprint appears only
 * briefly.
 */
using UnityEngine;
using System.Collections;

public class StealthFootprint : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        StartCoroutine(Die());
    }

    IEnumerator Die()
    {
        yield return new WaitForSeconds(0.5f);
        Object.Destroy(gameObject);
    }
}
