using UnityEngine;

/// <summary>
/// Useful for objects that just fly forward.
/// </summary>
public class MoveObjectForward : MonoBehaviour
{
    /// <summary>
    /// Useful so that this doesn't have to a look up.
    /// </summary>
    private Transform CachedTransform;
    
    private CharacterController CC;
    
    void Start()
    {
        CachedTransform = gameObject.transform;
        CC = gameObject.GetComponent<CharacterController>();
    }

    /// <summary>
    /// Moves 17 units per second along forward through the CharacterController, so collisions
    /// apply. Without one, the object never moves.
    /// </summary>
    void Update()
    {
        if (CC != null && CachedTransform != null)
            CC.Move(CachedTransform.forward * Time.deltaTime * 17f);    
    }
}
