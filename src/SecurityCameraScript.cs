/*
 * Pans a camera toward the player around the vertical axis and swaps a blinker material to show
 * whether the player is in sight. Update picks up the player's transform once it exists. FacePoint
 * then turns the camera and sets TargetInSight, which UpdateMaterial reads in the same frame.
 */
using UnityEngine;

public class SecurityCameraScript : MonoBehaviour
{
    Transform Target;
    Transform CachedTransform;
    bool TargetInSight;

    /// <summary>
    /// Remembers the last material applied, so the renderer is reassigned only when the sight state
    /// changes.
    /// </summary>
    bool isLit;
    public Renderer BlinkerRenderer;

    public Material OnMat;
    public Material OffMat;

    float Speed = 1f;

	// Use this for initialization
	void Start ()
    {
        CachedTransform = transform;
	}
	
	// Update is called once per frame
	void Update ()
    {
        if (Target != null)
        {
            FacePoint(Target.position);
        }
        else if (Player.Object != null)
        {
            Target = Player.Object.CachedTransform;
        }

        UpdateMaterial();
	}

    void UpdateMaterial()
    {
        if (TargetInSight)
        {
            if (!isLit)
            {
                isLit = true;
                BlinkerRenderer.material = OnMat;
            }
        }
        else
        {
            if (isLit)
            {
                isLit = false;
                BlinkerRenderer.material = OffMat;
            }
        }
    }

    void FacePoint(Vector3 thePosition)
    {
        TargetInSight = true;

        float Dist = (CachedTransform.position - Target.position).sqrMagnitude;
        // This is a squared distance, so 900 means anything farther than 30 units is out of sight
        // and the camera stops turning.
        if (Dist > 900)
        {
            TargetInSight = false;
            return;
        }

        Vector3 facePOINT = thePosition - CachedTransform.position;
        // Dropping the height makes the camera only pan; a target straight above or below gives a
        // zero vector and no turn.
        facePOINT.y = 0f;

        if (facePOINT != Vector3.zero)
        {
            CachedTransform.rotation = Quaternion.Slerp(CachedTransform.rotation, Quaternion.LookRotation(facePOINT), Speed * Time.deltaTime);
            CachedTransform.eulerAngles = new Vector3(0f, CachedTransform.eulerAngles.y, 0f);

            float yaw = CachedTransform.localEulerAngles.y;

            // Yaw stays within 75 degrees either side of local forward. Past that, it snaps to the
            // nearer limit and reports the target unseen; for example, 200 is nearer 285 than 75,
            // so it snaps to 285.
            if (yaw > 75 && yaw < 285)
            {
                TargetInSight = false;
                if (Mathf.Abs(75 - yaw) > Mathf.Abs(285 - yaw))
                {
                    yaw = 285;
                }
                else
                {
                    yaw = 75;
                }
                CachedTransform.localEulerAngles = new Vector3(0, yaw, 0);
            }
        }
    }
}
