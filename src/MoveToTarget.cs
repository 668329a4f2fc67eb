/*
 * Steps the object toward Target each frame at Speed units per second while turning it to face
 * Target on the horizontal plane. It ends once within 1 unit of Target or when Target is null.
 * Subclasses hook in through OnInitialized at Start, OnMove after each step and OnTargetReached,
 * which by default destroys the object.
 */
using UnityEngine;

public class MoveToTarget : MonoBehaviour
{
    public Transform Target;
    public Transform CachedTransform;

    public Vector3 RotationalOffset;
    public Vector3 PositionalOffset;
    public float Speed = 1f;

    void Awake()
    {
        CachedTransform = transform;
    }

    void Start()
    {
        OnInitialized();
    }

    void Update()
    {
        if (Target != null)
        {
            FacePoint(Target.position);
            CachedTransform.position = Vector3.MoveTowards(CachedTransform.position, Target.position + PositionalOffset, Speed * Time.deltaTime);
            OnMove();
            // A squared distance under 1 means within 1 unit of Target itself, not of the offset
            // point.
            if((CachedTransform.position - Target.position).sqrMagnitude < 1f)
            {
                OnTargetReached();
            }
        }
        else
        {
            OnTargetReached();    
        }
    }

    public virtual void OnInitialized() {}
    public virtual void OnMove() {}

    public virtual void OnTargetReached()
    {
        Destroy(gameObject);
    }

    public void FacePoint(Vector3 thePosition)
    {
        var aRelativePosition = thePosition - CachedTransform.position;
        // Zeroing y keeps the turn to yaw only.
        aRelativePosition.y = 0f;

        if (aRelativePosition != Vector3.zero)
        {
            CachedTransform.rotation = (Quaternion.LookRotation(aRelativePosition));
            CachedTransform.eulerAngles = new Vector3(RotationalOffset.x, CachedTransform.eulerAngles.y + RotationalOffset.y, RotationalOffset.z);
        }
    }
}
