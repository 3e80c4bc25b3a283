/*
 * Animates a tool icon either along a cubic Bézier curve or straight to a point, then runs
 * flyEndCall.
 */
using UnityEngine;

public class ToolMove : MonoBehaviour {
    public BrPropId toolIconIndex;
    public ToolFlyEndCallBack flyEndCall = null;

    /// <summary>
    /// Local-space control points for ToolFlyAni; they must be set before it is called.
    /// </summary>
    public Vector3 p0;
    public Vector3 p1;
    public Vector3 p2;
    public Vector3 p3;

    void Start()
    {
        if (GetComponent<UnityEngine.UI.Image>() != null)
            GetComponent<UnityEngine.UI.Image>().sprite = GetStageData.GetToolSpriteByPropId(toolIconIndex);
    }

    //use bezier
    public void ToolFlyAni()
    {

        // A 0-to-1 tween over 0.8 seconds drives BezierMove while the icon shrinks from 0.5 to
        // 0.25 scale. FlyOver then runs the callback and destroys the icon.
        iTween.ValueTo(this.gameObject, iTween.Hash("from", 0, "to", 1, "time", 0.8f, "onupdate", "BezierMove", "onupdatetarget", this.gameObject, "oncomplete", "FlyOver"));
        ItweenUI itweenUI = this.gameObject.GetComponent<ItweenUI>();
        itweenUI.ScaleChange(0.5f, 0.25f, "easeInBack", 0.8f, 0f);
    }
    
    private void BezierMove(float t)
    {
        this.transform.localPosition = DG.Utils.CalculateBezierPoint(t, p0, p1, p2, p3);
    }

    private void FlyOver()
    {
        if (flyEndCall != null)
            flyEndCall();
        
        Destroy(this.gameObject);
    }

    public void BoxFlyAni(Vector3 endpos)
    {
        // Moves in world space over 0.5 seconds; unlike ToolFlyAni, its end callback leaves the
        // object alive.
        iTween.MoveTo(this.gameObject, iTween.Hash("x", endpos.x, "y", endpos.y, "z", endpos.z, "easeType", "linear", "time", 0.5f, "oncomplete", "boxFlyOver"));
    }
    private void boxFlyOver()
    {  
        if (flyEndCall != null)
            flyEndCall();
    }
}
