using UnityEngine;

/// <summary>
/// Sets the sorting order of this object's particle renderer (order), so an effect draws above the
/// board or the UI.
/// </summary>
public class CRParticleOrderSet : MonoBehaviour
{
    [SerializeField]
    private int _order = 0;

    public int order
    {
        get { return _order; }
        set
        {
            _order = value;
            Apply();
        }
    }

    void Start()
    {
        Apply();
    }

    private void Apply()
    {
        Renderer render = GetComponent<Renderer>();
        if (render != null)
        {
            render.sortingOrder = _order;
        }
    }
}
