using UnityEngine;

/// <summary>
/// Beam of a rainbow bomb (bombEffectPools slot 3): a LineRenderer from the bomb to one target
/// piece, with the target glow (slot 4) placed on that piece. The bomb's maxDis keeps the longest
/// beam.
/// </summary>
public class CRLineControl : MonoBehaviour
{
    [HideInInspector]
    public GIElement linkElement;
    private LineRenderer line;

    public void InitLine(Vector3 targetPos, GameObject light, CRGBombs bomb)
    {
        Vector3 from = bomb.transform.position;
        line = GetComponent<LineRenderer>();
        if (line == null)
        {
            line = GetComponentInChildren<LineRenderer>();
        }
        if (line != null)
        {
            line.positionCount = 2;
            line.SetPosition(0, from);
            line.SetPosition(1, targetPos);
        }
        transform.position = from;
        if (light != null)
        {
            light.transform.position = targetPos;
        }
        bomb.maxDis = Mathf.Max(bomb.maxDis, Vector3.Distance(from, targetPos));
        bomb.lineCtrl = this;
    }
}
