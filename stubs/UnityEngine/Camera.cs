// Stand-in for Unity's Camera and Screen. It is a stand-in: nothing is rendered; a camera maps screen pixels to
// the world with a plain fixed orthographic mapping (rotation ignored), and the screen size, dpi and
// orientation are values the host may set (default 1920x1080 landscape, 400 dpi).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ScreenOrientation
    {
        Unknown = 0,
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        AutoRotation = 5,
        Landscape = 3,
    }

    public enum CameraClearFlags
    {
        Skybox = 1,
        Color = 2,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4,
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        private static ScreenOrientation _orientation = ScreenOrientation.LandscapeLeft;

        /// <summary>Screen size in pixels; the host may set it (default 1920x1080).</summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static float dpi { get; set; } = 400f;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static bool fullScreen { get; set; } = true;
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;

        /// <summary>Current orientation; setting AutoRotation keeps the current landscape side, as a device would.</summary>
        public static ScreenOrientation orientation
        {
            get { return _orientation; }
            set
            {
                if (value != ScreenOrientation.AutoRotation && value != ScreenOrientation.Unknown)
                {
                    _orientation = value;
                }
            }
        }

        public static Rect safeArea { get { return new Rect(0f, 0f, width, height); } }

        internal static void Hook()
        {
            EngineHost.Resetting += ResetState;
        }

        /// <summary>Host: back to the default screen (EngineHost.Reset does this too).</summary>
        public static void ResetState()
        {
            width = 1920;
            height = 1080;
            dpi = 400f;
            sleepTimeout = SleepTimeout.SystemSetting;
            _orientation = ScreenOrientation.LandscapeLeft;
        }
    }

    /// <summary>
    /// A camera that keeps its settings. Screen/world mapping: world = position + (screen - screenCentre) *
    /// (2 * orthographicSize / Screen.height), and world z = camera z + screen z (the depth in front of it).
    /// </summary>
    public class Camera : Behaviour
    {
        private static readonly List<Camera> AllCameras = new List<Camera>();

        public Camera()
        {
            AllCameras.Add(this);
        }

        public float orthographicSize { get; set; } = 5f;
        public bool orthographic { get; set; } = true;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public int cullingMask { get; set; } = -1;
        public RenderTexture targetTexture { get; set; }
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public float aspect { get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; } }
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }

        /// <summary>The first enabled camera tagged "MainCamera" on an active object, else the first enabled active one.</summary>
        public static Camera main
        {
            get
            {
                AllCameras.RemoveAll(c => c == null);
                Camera fallback = null;
                foreach (Camera camera in AllCameras)
                {
                    if (!camera.IsRunning)
                    {
                        continue;
                    }
                    if (camera.CompareTag("MainCamera"))
                    {
                        return camera;
                    }
                    if (fallback == null)
                    {
                        fallback = camera;
                    }
                }
                return fallback;
            }
        }

        public static Camera[] allCameras
        {
            get
            {
                AllCameras.RemoveAll(c => c == null);
                return AllCameras.FindAll(c => c.IsRunning).ToArray();
            }
        }

        private bool IsRunning
        {
            get { return isActiveAndEnabled && gameObject.IsRunning; }
        }

        private float UnitsPerPixel
        {
            get { return Screen.height > 0 ? 2f * orthographicSize / Screen.height : 0f; }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 camera = transform.position;
            float k = UnitsPerPixel;
            return new Vector3(
                camera.x + (position.x - Screen.width * 0.5f) * k,
                camera.y + (position.y - Screen.height * 0.5f) * k,
                camera.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 camera = transform.position;
            float k = UnitsPerPixel;
            if (k == 0f)
            {
                return new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, position.z - camera.z);
            }
            return new Vector3(
                (position.x - camera.x) / k + Screen.width * 0.5f,
                (position.y - camera.y) / k + Screen.height * 0.5f,
                position.z - camera.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            return ScreenToWorldPoint(new Vector3(position.x * Screen.width, position.y * Screen.height, position.z));
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 screen = WorldToScreenPoint(position);
            return new Vector3(
                Screen.width > 0 ? screen.x / Screen.width : 0f,
                Screen.height > 0 ? screen.y / Screen.height : 0f,
                screen.z);
        }

        /// <summary>A ray along +z from the screen point on the camera's plane.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0f)), new Vector3(0f, 0f, 1f));
        }

        public void Render()
        {
        }
    }
}
