/*
 * Turns the object every frame so its forward axis points at the main camera, with world up as its
 * up direction.
 */
using UnityEngine;

[AddComponentMenu("Particles/Camera Facing")]
public class KZ_Camera_Facing : MonoBehaviour
{
    public KZ_Camera_Facing()
    {

    }

    // Update is called once per frame
    void Update()
    {
        var toCamera = Camera.main.transform.position - transform.position;
        transform.rotation = Quaternion.LookRotation(toCamera, Vector3.up);
    }
}
