// Stand-in for the Unity engine (UnityEngine.Canvas, CanvasGroup): UI canvas and group settings kept as state; nothing is drawn.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        string m_SortingLayerName = "Default";

        public int sortingOrder { get; set; }

        public string sortingLayerName
        {
            get { return m_SortingLayerName; }
            set { m_SortingLayerName = value ?? "Default"; }
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }
}
