using UnityEngine;

/// <summary>
/// Billboard that turns to face the main camera every frame, keeping world up as up.
/// </summary>
[AddComponentMenu("Particles/Camera Facing")]
public class KZ_Camera_Facing : MonoBehaviour
{
    public KZ_Camera_Facing()
    {

    }

    // Update is called once per frame
    void Update()
    {
        var look2 = Camera.main.transform.position - transform.position;
        var look22 = Quaternion.LookRotation(look2, Vector3.up);
        transform.rotation = look22;
    }
}
