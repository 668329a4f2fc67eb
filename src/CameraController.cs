/*
 * Runs a follow camera that eases toward a target from a pitch, offset and zoom derived from
 * Player's shared camera values. Awake fixes the base angle, and Start picks the offset and
 * background colour from the current chapter and level. Each frame, Update turns pinch or scroll
 * input into Player.CameraZoom, maps that zoom to a tilt and offset, and eases the local copies.
 * LateUpdate then moves and pitches the transform toward target.position + offset * zoom. The
 * animation calls set AnimatedCamera, which freezes input, the normal clamp, offset easing and the
 * follow rate until the coroutine restores them.
 */
using System.Collections;
using UnityEngine;

public class CameraController : MonoBehaviour
{
    public Transform target;
    /// <summary>
    /// Start overwrites this initial value, so it only applies before Start runs. The camera sits
    /// at offset scaled by zoom from the target; at zoom 2, (0,15,-8) puts it 30 up and 16 back.
    /// </summary>
    public Vector3 offset = new Vector3(0, 15f, -8f);
    public Vector3 tilt = new Vector3();
    /// <summary>
    /// Only tilt.x is read when turning, in TurnTowardPoint(float); zoom eases toward
    /// Player.CameraZoom in Update.
    /// </summary>
    public float zoom;
    private Orientations LastOrientation;
    private Vector3 BaseOffset = new Vector3();
    private Vector3 BaseTilt = new Vector3();
    public Transform CachedTransform;
    /// <summary>
    /// While true, Update ignores input, skips the non-chapter-6 clamp and holds offset, and
    /// LateUpdate leaves zoomSpeed alone.
    /// </summary>
    private bool AnimatedCamera;
    /// <summary>
    /// This is the rate fed to the position Slerp in LateUpdate, as zoomSpeed * deltaTime.
    /// </summary>
    private float zoomSpeed = 3f;
    private Collider cachedLevelCollider;

    private void Awake()
    {
        // A pitch of 60 equals the tilt Update maps from the minimum zoom of 2 outside chapter 6.
        BaseTilt = new Vector3(60f, 0, 0);
        BaseOffset = new Vector3(0, 15f, -8f);
        CachedTransform = transform;
        CachedTransform.localEulerAngles = BaseTilt;
    }

    private void Start()
    {
        if (Player.CurrentChapter == 6)
        {
            offset = new Vector3(0, 6f, -8f);
            Camera.main.farClipPlane = 10000;
        }
        else
        {
            offset = BaseOffset;
        }

        // Chapter 0 is tested first, then levels pass down the bounds in order; level 30, for
        // example, stops at the <= 36 branch. Levels above 147 keep the camera's existing colour.
        if (Player.CurrentChapter == 0)
        {
            Camera.main.backgroundColor = new Color(0.498f, 0.514f, 0.518f);
        }
        else if (Player.CurrentLevel <= 12)
        {
            Camera.main.backgroundColor = new Color(0.165f, 0.146f, 0.13f);
        }
        else if (Player.CurrentLevel <= 24)
        {
            Camera.main.backgroundColor = new Color(0.114f, 0.11f, 0.11f);
        }
        else if (Player.CurrentLevel <= 36)
        {
            Camera.main.backgroundColor = new Color(0.106f, 0.11f, 0.122f);
        }
        else if (Player.CurrentLevel <= 72)
        {
            Camera.main.backgroundColor = new Color(0.122f, 0.13f, 0.11f);
        }
        else if (Player.CurrentLevel <= 108)
        {
            Camera.main.backgroundColor = new Color(0.09f, 0.09f, 0.102f);
        }
        else if (Player.CurrentLevel <= 132)
        {
            Camera.main.backgroundColor = new Color(0.498f, 0.514f, 0.518f);
        }
        else
        {
            switch (Player.CurrentLevel)
            {
                case 133:
                    Camera.main.backgroundColor = new Color(0.165f, 0.146f, 0.13f);
                    break;
                case 134:
                    Camera.main.backgroundColor = new Color(0.114f, 0.11f, 0.11f);
                    break;
                case 135:
                    Camera.main.backgroundColor = new Color(0.106f, 0.11f, 0.122f);
                    break;
                case 136:
                    Camera.main.backgroundColor = new Color(0.106f, 0.11f, 0.122f);
                    break;
                case 137:
                    Camera.main.backgroundColor = new Color(0.122f, 0.13f, 0.11f);
                    break;
                case 138:
                    Camera.main.backgroundColor = new Color(0.122f, 0.13f, 0.11f);
                    break;
                case 139:
                    Camera.main.backgroundColor = new Color(0.122f, 0.13f, 0.11f);
                    break;
                case 140:
                    Camera.main.backgroundColor = new Color(0.122f, 0.13f, 0.11f);
                    break;
                case 141:
                    Camera.main.backgroundColor = new Color(0.09f, 0.09f, 0.102f);
                    break;
                case 142:
                    Camera.main.backgroundColor = new Color(0.09f, 0.09f, 0.102f);
                    break;
                case 143:
                    Camera.main.backgroundColor = new Color(0.09f, 0.09f, 0.102f);
                    break;
                case 144:
                    Camera.main.backgroundColor = new Color(0.09f, 0.09f, 0.102f);
                    break;
                case 145:
                    Camera.main.backgroundColor = new Color(0.498f, 0.514f, 0.518f);
                    break;
                case 146:
                    Camera.main.backgroundColor = new Color(0.498f, 0.514f, 0.518f);
                    break;
                case 147:
                    Camera.main.backgroundColor = new Color(0.498f, 0.514f, 0.518f);
                    break;
                default:
                    break;
            }
        }

        Debug.Log("CurrentChapter: " + Player.CurrentChapter + "     CurrentLevel: " + Player.CurrentLevel);
                        
        // Registers this instance so other code can call it through
        // CritterEscape.CameraController.
        CritterEscape.CameraController = this;
    }

    public void SetTarget(Transform t, bool jumpToImmediately = false)
    {
        target = t;
        
        // Update runs first so clamping and the zoom-to-tilt mapping refresh Player's values,
        // which are then copied in without easing so the camera lands on the target at once.
        if (jumpToImmediately && target != null)
        {
            Debug.Log("Jumping to critter");
            
            Update();
            zoom = Player.CameraZoom;
            offset = Player.CameraOffset;
            tilt = Player.CameraTilt;
            CachedTransform.position = target.position + offset * zoom;
            CachedTransform.rotation = Quaternion.Euler(Player.CameraTilt);
        }
    }

    private void Update()
    {
        if (AnimatedCamera == false && CritterEscape.GameplayActive == true)
        {
            //PINCH TO ZOOM
            if (Input.touchCount > 1)
            {
                Touch touchZero   = Input.GetTouch(0);
                Touch touchOne    = Input.GetTouch(1);
                Vector2 touchDelta  = (touchZero.position - touchOne.position);
                // touchDelta holds the current finger separation and prevTouchDelta the one from
                // the previous frame.
                Vector2 prevTouchDelta  = (touchZero.position - touchZero.deltaPosition) - (touchOne.position - touchOne.deltaPosition);

                // Spreading the fingers makes this positive, and subtracting it lowers zoom and
                // pulls the camera in. Squared lengths are used, so 300 to 310 px of separation
                // gives 6100, which becomes about 0.018 of zoom at 0.000003.
                float tracedChange = (touchDelta.sqrMagnitude - prevTouchDelta.sqrMagnitude);

                if (Player.CurrentChapter == 6)
                {
                    Player.CameraZoom -= tracedChange * 0.000005f;
                }
                else
                {
                    Player.CameraZoom -= tracedChange * 0.000003f;
                }
            }

            if (Input.GetAxis("Mouse ScrollWheel") != 0)
            {
                // Scrolling forward gives a positive axis value, which zooms in.
                Player.CameraZoom -= Input.GetAxis("Mouse ScrollWheel");
            }
        }
        
        // This branch runs even during an animation, so chapter 6 always clamps and remaps.
        if (Player.CurrentChapter == 6)
        {
            Player.CameraZoom    = Mathf.Clamp(Player.CameraZoom, 0.8f, 3.2f);
            
            // After the clamp this always holds, so t spans -1.2 to 1.2. That gives a pitch of 32
            // to 68 and an offset z of -12.8 to -3.2; zoom 2 gives 50 and (0,10,-8).
            if (Player.CameraZoom <= 3.2f)
            {
                float t = Player.CameraZoom - 2f;
                Player.CameraTilt    = new Vector3(50f + 15f * t, 0f, 0f);
                Player.CameraOffset  = new Vector3(0f, 10f, -8f   + 4f  * t);
            }
        }
        // While an animation runs, its own zoom is held unclamped.
        else if (AnimatedCamera == false)
        {
            Player.CameraZoom    = Mathf.Clamp(Player.CameraZoom, 2f, 5f);
            
            // Above 3, Player's tilt and offset keep the last values computed here. Zoom 2.5 gives
            // t 0.5, a pitch of 74.5 and an offset of (0,15,-4.5).
            if (Player.CameraZoom <= 3f)
            {
                float t = Player.CameraZoom - 2f;
                if (t > 1f) t = 1f;
                
                Player.CameraTilt    = new Vector3(60f + 29f * t, 0f, 0f);
                Player.CameraOffset  = new Vector3(0f, 15f, -8f   + 7f  * t);
            }
        }
        
        // Exponential easing: each frame closes deltaTime*25 of the remaining gap. At 60 fps that
        // is about 0.42 of the gap per frame. An animation's own offset is held.
        zoom   -= (zoom   - Player.CameraZoom)    * Time.deltaTime * 25;
        if (AnimatedCamera == false)
            offset  = Vector3.Slerp(offset, Player.CameraOffset, Time.deltaTime * 25f);
        tilt    = Vector3.Slerp(tilt,   Player.CameraTilt,   Time.deltaTime * 25f);
    }

    private void LateUpdate()
    {
        if (target != null)
        {
            // During an animation, zoomSpeed keeps the value the coroutine set.
            if (AnimatedCamera == false)
            {
                if (CritterEscape.ActiveLineDrawer != null && CritterEscape.ActiveLineDrawer.isDrawing == true)
                {
                    // Dividing by timeScale makes zoomSpeed * deltaTime equal real frame time, so
                    // following keeps real-time pace while time is slowed. A timeScale of 0.25
                    // gives a zoomSpeed of 4.
                    zoomSpeed = 1.0f / Time.timeScale;
                }
                else
                {
                    zoomSpeed = 2.5f;
                }
            }

            CachedTransform.position = Vector3.Slerp ( CachedTransform.position, target.position + offset * zoom, zoomSpeed * Time.deltaTime);
            // Only the pitch is eased here; yaw and roll stay as they are.
            TurnTowardPoint(2.5f);
        }
    }

    public void TurnTowardPoint(Vector3 thePosition, float speed)
    {
        Vector3 toPoint = thePosition - CachedTransform.position;

        // When the camera sits exactly on the point there is no look direction, so rotation is
        // left unchanged.
        if (toPoint != Vector3.zero)
        {
            CachedTransform.rotation = Quaternion.Slerp (CachedTransform.rotation, Quaternion.LookRotation (toPoint), speed * Time.deltaTime);
        }
    }
    public void TurnTowardPoint(float speed)
    {
        CachedTransform.rotation = Quaternion.Slerp(CachedTransform.rotation, Quaternion.Euler(tilt.x, CachedTransform.localEulerAngles.y, CachedTransform.localEulerAngles.z), speed * Time.deltaTime);
    }

    public void FacePoint(Vector3 thePosition)
    {
        Vector3 toPoint = thePosition - CachedTransform.position;

        if (toPoint != Vector3.zero)
        {
            // Unlike TurnTowardPoint, this snaps with no easing.
            CachedTransform.rotation = Quaternion.LookRotation(toPoint);
        }
    }

    //Animation Calls
    public void AnimateTriforceZoom()
    {
        // Nothing in this class clears AnimatedCamera after this call except a later
        // AnimateZoomToCritterLoop finishing.
        AnimatedCamera  = true;
        offset          = new Vector3(0, 5f, -8f);
        Player.CameraZoom = 1.5f;
    }

    public void AnimateZoomToCritter(float time)
    {
        AnimatedCamera = true;
        // Passing the current zoomSpeed keeps the follow rate unchanged during the zoom.
        StartCoroutine(AnimateZoomToCritterLoop(time, zoomSpeed, false));
    }
    public void AnimateZoomToCritter(float time, float speed)
    {
        AnimatedCamera = true;
        StartCoroutine(AnimateZoomToCritterLoop(time, speed, true));
    }

    private IEnumerator AnimateZoomToCritterLoop(float time, float speed, bool resetRate)
    {
        // These values are restored after the wait. If a second call starts before this one ends,
        // it records the animated offset and zoom as its values to restore, and the first
        // coroutine to finish clears AnimatedCamera.
        float prevZoomSpeed = zoomSpeed;
        zoomSpeed           = speed;
        Vector3 prevOffset  = new Vector3(offset.x, offset.y, offset.z);
        float prevZoom      = Player.CameraZoom;
        offset              = new Vector3(0, 5f, -8f);
        Player.CameraZoom   = 1.7f;

        // WaitForSeconds counts scaled time, so a slowed timeScale stretches the hold in real
        // seconds.
        yield return new WaitForSeconds(time);

        offset              = new Vector3(prevOffset.x, prevOffset.y, prevOffset.z);
        Player.CameraZoom   = prevZoom;
        zoomSpeed           = prevZoomSpeed;
        AnimatedCamera      = false;
    }

    private enum Orientations
    {
        UP,
        DOWN
    }
}
