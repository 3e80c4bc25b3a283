/*
 * Waits about 0.8 s, then moves the matching child star image onto this object's world position
 * and scales it to 1 after a short delay.
 */
using UnityEngine;
using UnityEngine.UI;
using DG;
using DG.Tweening;

/// <summary>
/// 移动的星星
/// </summary>
public class StarMoveAnimation : MonoBehaviour {
    private float t = 0;
    public Vector3 targetPt;
    private bool isComplete = false;

    float delaytime = 0.3f;
    private float movetime = 0.5f;
    private GameObject fontStarOb = null;

    private bool loginOrNot = false;
    // Use this for initialization

    void Start () 
    {	
            
    }
	
    // Update is called once per frame
    void Update () {
      
        if (isComplete)
        {
            return;
        }
        // t grows by 1.25 per second, so the move starts once it passes 1, at about 0.8 s.
        t += Time.deltaTime * 1.25f;

        if (t > 1)
        {
            isComplete = true;

            // The child is picked by this object's name; any other name leaves fontStarOb null.
            if (gameObject.name == "StarBgImage1") {
                fontStarOb = this.transform.Find("StarImage1").gameObject;
            } else if (gameObject.name == "StarBgImage2") {
                fontStarOb = this.transform.Find("StarImage2").gameObject;
            } else if (gameObject.name == "StarBgImage3") {
                fontStarOb = this.transform.Find("StarImage3").gameObject;
            }

            // The public target is overwritten with this object's own world position.
            targetPt = this.transform.position;

            iTween.MoveTo(fontStarOb, iTween.Hash("position", targetPt, "islocal", false, "time", movetime,
                "easeType", iTween.EaseType.easeInQuad));

            iTween.ScaleTo(fontStarOb, iTween.Hash("x", 1.0f, "y", 1.0f, "time", 0.3f, "delay", delaytime));

        }
    
    }
    void Awake()
    {
    }
}
