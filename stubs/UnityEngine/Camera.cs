// Part of the stand-in for the Unity engine: Camera, a perspective view from its transform, field of view and the Screen size.
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        Matrix4x4? projection;

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public Color backgroundColor { get; set; } = new Color(0.192f, 0.302f, 0.475f, 0f);

        /// <summary>Kept as set (nothing is drawn); until then the perspective of fieldOfView.</summary>
        public Matrix4x4 projectionMatrix
        {
            get { return projection ?? Matrix4x4.Perspective(fieldOfView, Aspect, nearClipPlane, farClipPlane); }
            set { projection = value; }
        }

        /// <summary>The first enabled camera on an active object tagged MainCamera.</summary>
        public static Camera main
        {
            get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")); }
        }

        static float Aspect { get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; } }

        static float TanHalfFov(float fov) { return (float)System.Math.Tan(fov * Mathf.Deg2Rad * 0.5f); }

        /// <summary>The ray from the near plane through the screen point (pixels, origin bottom left).</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            float tan = TanHalfFov(fieldOfView);
            Vector3 local = new Vector3(
                (position.x / Screen.width * 2f - 1f) * tan * Aspect,
                (position.y / Screen.height * 2f - 1f) * tan,
                1f);
            Vector3 dir = transform.rotation * local;
            return new Ray(transform.position + dir * nearClipPlane, dir);
        }

        /// <summary>Screen pixels (origin bottom left); z is the distance in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float tan = TanHalfFov(fieldOfView);
            float depth = Mathf.Abs(local.z) > 1e-6f ? local.z : 1e-6f;
            return new Vector3(
                (local.x / (depth * tan * Aspect) + 1f) * 0.5f * Screen.width,
                (local.y / (depth * tan) + 1f) * 0.5f * Screen.height,
                local.z);
        }
    }
}
