// Stand-in for the Unity engine (UnityEngine.Renderer and the sprite/trail/line renderers): draw settings kept as state, nothing is drawn.
namespace UnityEngine
{
    public class Renderer : Component
    {
        Material m_Material;
        Material m_SharedMaterial;
        string m_SortingLayerName = "Default";

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }

        public string sortingLayerName
        {
            get { return m_SortingLayerName; }
            set { m_SortingLayerName = value ?? "Default"; }
        }

        // As in Unity, reading material makes a renderer-owned copy of the shared one the first time.
        public Material material
        {
            get
            {
                if (m_Material == null && m_SharedMaterial != null)
                {
                    m_Material = new Material(m_SharedMaterial);
                    m_Material.name = m_SharedMaterial.name + " (Instance)";
                }
                return m_Material ?? m_SharedMaterial;
            }
            set { m_Material = value; m_SharedMaterial = value; }
        }
    }

    public enum SpriteDrawMode
    {
        Simple = 0,
        Sliced = 1,
        Tiled = 2
    }

    public sealed class SpriteRenderer : Renderer
    {
        Sprite m_Sprite;
        Vector2 m_Size;

        public Color color { get; set; } = Color.white;
        public SpriteDrawMode drawMode { get; set; }

        public Sprite sprite
        {
            get { return m_Sprite; }
            set
            {
                m_Sprite = value;
                if (value != null && drawMode == SpriteDrawMode.Simple) m_Size = value.bounds.size;
            }
        }

        public Vector2 size { get { return m_Size; } set { m_Size = value; } }
    }

    public sealed class SpriteMask : Renderer
    {
        public Sprite sprite { get; set; }
    }

    public sealed class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
    }

    public sealed class LineRenderer : Renderer
    {
        Vector3[] m_Positions = new Vector3[0];

        public int positionCount
        {
            get { return m_Positions.Length; }
            set { System.Array.Resize(ref m_Positions, value); }
        }

        /// <summary>
        /// An index outside positionCount throws IndexOutOfRangeException in this stub. Unity logs
        /// an error instead.
        /// </summary>
        public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
    }
}
