/*
 * Drops a gift box by tweening its local y, then settles its Spine skeleton into a looping idle
 * animation. BoxOpen only forwards to the cellClicked callback.
 */
using UnityEngine;
using Spine.Unity;

public class BoxDownAni : MonoBehaviour
{
    public float myPosY;
    public float endPosY;
    public delegate void CellClicked();
    public CellClicked cellClicked;

    void Start()
    {
        
    }

    public void BoxStartDown()
    {
        // ValueTo drives ChangeBoxPos with y values from myPosY to endPosY over 1 s, easing in,
        // then calls DownEnd.
        iTween.ValueTo(gameObject, iTween.Hash("from", myPosY, "to", endPosY,
               "time", 1, "EaseType", "easeInQuad", "onupdate", "ChangeBoxPos", "onupdatetarget", gameObject,"oncomplete","DownEnd"));
    }

    void ChangeBoxPos(float t)
    {
        Vector3 tempPos = transform.localPosition;
        transform.localPosition = new Vector3(tempPos.x, t, tempPos.z);
    }

    void DownEnd()
    {
        // Resets to the setup pose and clears tracks before looping idle, so no pose from an
        // earlier animation is left over.
        GetComponent<SkeletonAnimation>().skeleton.SetToSetupPose();
        GetComponent<SkeletonAnimation>().state.ClearTracks();
        GetComponent<SkeletonAnimation>().state.SetAnimation(0, "gift_box_idle", true);
    }

    public void BoxOpen()
    {
        if (cellClicked != null)
        {
            cellClicked();
        }
    }
}
