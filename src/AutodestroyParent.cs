using UnityEngine;

/// <summary>
/// Removes this container once every child has gone.
/// </summary>
public class AutodestroyParent : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
        if (transform.childCount == 0)
        {
            Destroy(gameObject);
        }
    }
}
