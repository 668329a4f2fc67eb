/*
 * Schedules this object and every active descendant for destruction Delay seconds after it starts.
 */
using UnityEngine;

public class DestroyAfterDelay : MonoBehaviour
{
    public float Delay = 1.0F;

	// Use this for initialization
	void Start () 
    {
        Transform[] ChildTransforms = GetComponentsInChildren<Transform>();

        foreach (Transform child in ChildTransforms)
        {
            if (child != null)
            {
                Destroy(child.gameObject, Delay);
            }
        }
	}
}
