// Stand-in for the Unity engine (UnityEngine.Camera): screen/viewport/world conversions from the camera transform and Screen size.
using System;
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    public sealed class Camera : Behaviour
    {
        float explicitAspect = -1f;

        /// <summary>
        /// Defaults to orthographic here, whereas a camera added in Unity starts with a perspective
        /// projection.
        /// </summary>
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public int eventMask { get; set; } = -1;
        public Color backgroundColor { get; set; }
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public RenderTexture targetTexture { get; set; }
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public int RenderCount { get; private set; }

        public static Camera main
        {
            get
            {
                return allCameras.Where(c => c.CompareTag("MainCamera")).OrderBy(c => c.depth).FirstOrDefault();
            }
        }

        public static Camera[] allCameras
        {
            get { return FindObjectsOfType<Camera>(); }
        }

        public int pixelWidth
        {
            get { return (int)((targetTexture != null ? targetTexture.width : Screen.width) * rect.width); }
        }

        public int pixelHeight
        {
            get { return (int)((targetTexture != null ? targetTexture.height : Screen.height) * rect.height); }
        }

        public float aspect
        {
            get { return explicitAspect > 0f ? explicitAspect : pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f; }
            set { explicitAspect = value; }
        }

        public void ResetAspect()
        {
            explicitAspect = -1f;
        }

        /// <summary>
        /// Only counts calls in RenderCount and draws nothing, whereas Unity renders the camera's
        /// view into its target.
        /// </summary>
        public void Render()
        {
            RenderCount++;
        }

        float HalfHeightAt(float distance)
        {
            return orthographic ? orthographicSize : distance * (float)Math.Tan(fieldOfView * 0.5f * Math.PI / 180.0);
        }

        public Vector3 ScreenToViewportPoint(Vector3 p)
        {
            float x0 = rect.x * (targetTexture != null ? targetTexture.width : Screen.width);
            float y0 = rect.y * (targetTexture != null ? targetTexture.height : Screen.height);
            return new Vector3((p.x - x0) / pixelWidth, (p.y - y0) / pixelHeight, p.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 p)
        {
            float x0 = rect.x * (targetTexture != null ? targetTexture.width : Screen.width);
            float y0 = rect.y * (targetTexture != null ? targetTexture.height : Screen.height);
            return new Vector3(x0 + p.x * pixelWidth, y0 + p.y * pixelHeight, p.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 p)
        {
            float h = HalfHeightAt(p.z);
            var local = new Vector3((p.x * 2f - 1f) * h * aspect, (p.y * 2f - 1f) * h, p.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToViewportPoint(Vector3 world)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (world - transform.position);
            float h = HalfHeightAt(local.z);
            if (h == 0f)
            {
                return new Vector3(0.5f, 0.5f, local.z);
            }
            return new Vector3(local.x / (h * aspect) * 0.5f + 0.5f, local.y / h * 0.5f + 0.5f, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            return ViewportToWorldPoint(ScreenToViewportPoint(p));
        }

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            return ViewportToScreenPoint(WorldToViewportPoint(world));
        }

        public Ray ViewportPointToRay(Vector3 p)
        {
            if (orthographic)
            {
                Vector3 origin = ViewportToWorldPoint(new Vector3(p.x, p.y, nearClipPlane));
                return new Ray(origin, transform.rotation * Vector3.forward);
            }
            // For a perspective camera the ray starts at the camera position, whereas Unity starts
            // it on the near clip plane.
            Vector3 far = ViewportToWorldPoint(new Vector3(p.x, p.y, 1f));
            return new Ray(transform.position, far - transform.position);
        }

        public Ray ScreenPointToRay(Vector3 p)
        {
            return ViewportPointToRay(ScreenToViewportPoint(p));
        }
    }
}
