/*
 * Spins the object about its Y axis at 1000 degrees per second and destroys it one second after
 * Start.
 */
using UnityEngine;
using System.Collections;

public class StaticSphere : MonoBehaviour {
    private Transform CachedTransform;

    IEnumerator Start()
    {
        CachedTransform = transform;

        yield return new WaitForSeconds(1f); 

        Destroy(gameObject);
    }

    void Update()
    {
        CachedTransform.eulerAngles += new Vector3(0f, 1000f, 0f) * Time.deltaTime;
    }
}
