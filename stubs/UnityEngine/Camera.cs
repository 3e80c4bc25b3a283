// Stand-in for the Unity engine (UnityEngine.Camera): orthographic screen/world mapping, no rendering.
namespace UnityEngine
{
    // The screen centre maps to the camera position; orthographicSize is half the screen height in world units
    // (6.4 => 100 pixels per unit at a height of 1280).
    public class Camera : Behaviour
    {
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 6.4f;
        public float depth { get; set; }
        public float aspect { get { return (float)Screen.width / Screen.height; } }

        float UnitsPerPixel { get { return 2f * orthographicSize / Screen.height; } }

        // The first enabled Camera tagged "MainCamera" on an active object.
        public static Camera main
        {
            get
            {
                foreach (Object o in Engine.LiveObjects(typeof(Camera)))
                {
                    Camera c = (Camera)o;
                    if (c.enabled && c.gameObject.tag == "MainCamera") return c;
                }
                return null;
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            float u = UnitsPerPixel;
            return new Vector3(c.x + (position.x - Screen.width * 0.5f) * u, c.y + (position.y - Screen.height * 0.5f) * u, c.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            float u = UnitsPerPixel;
            return new Vector3((position.x - c.x) / u + Screen.width * 0.5f, (position.y - c.y) / u + Screen.height * 0.5f, position.z - c.z);
        }
    }
}
