/*
 * Entry and exit animation for a full-screen list panel. Awake decides whether an ad banner takes
 * space; Start shrinks the table for the ad and safe area, raises the top image out of view and
 * schedules the entry. The entry drops the top image to its target and then scales each visible
 * cell up in sequence, with a bubble sound for each; the exit raises the image and fades the cells
 * one after another. The last fade calls finishCall, so the cells gathered by the entry are also
 * what the exit uses.
 */
using UnityEngine;
using System.Collections.Generic;

public class FullScreenListAnimation : MonoBehaviour
{
    public AnimationFinish finishCall;
    public GameObject topImage;
    public UITableView tableview;

    /// <summary>
    /// Visible cells captured when the entry starts; the exit reuses this list.
    /// </summary>
    List<UITableViewCell> useCells;

    float targetY;
    /// <summary>
    /// Distance the top image sits above its target before entry and moves up on exit.
    /// </summary>
    float moveY = 600f;
    /// <summary>
    /// Counts entry sounds played, so the repeating sound can stop.
    /// </summary>
    int index;

    private bool hasAd;
    private float adHeight;

    void Awake()
    {
        // An ad is counted only from stage level 5 and only when neither the no-ads purchase nor
        // the no-ads device check applies.
        if (UIUserDatasMgr.getMaxStageLevel() >= 5 && !DDJni.IsIAPNoAD() && !BridgeMgr.IsNoAdsDevice())
        {
            hasAd = true;
        }
        
        adHeight = hasAd ? DDJni.GetAdHeight() : 0;
    }

    void Start()
    {
        Vector2 pan_img_2 = tableview.RectTransform.sizeDelta;
        
        if (DDJni.IsIphoneX())
        {
            // For example, a 2436-unit canvas with a safe area from 88 to 2402 gives h1 = 88 and
            // h2 = 34, so every sibling moves down 88 and the table loses 122 plus adHeight.
            Rect iphoneXRect = DDJni.GetSafetyArea(true);
            int h1 = (int) iphoneXRect.yMin;
            int h2 = (int) (DG.Utils.GetCanvasSize().y - iphoneXRect.yMax);
            Transform canvasParent = transform.parent;
            // Shifts every child of the parent, this panel included, down by the top inset.
            for (int i = 0; i < canvasParent.childCount;i++)
            {
                RectTransform childrenTransform = canvasParent.GetChild(i).GetComponent<RectTransform>();
                childrenTransform.anchoredPosition = new Vector2(childrenTransform.anchoredPosition.x,childrenTransform.anchoredPosition.y - h1);
            }
            tableview.RectTransform.sizeDelta = new Vector2(pan_img_2.x, pan_img_2.y - h1 - h2 - adHeight);
        }
        else
        {
            tableview.RectTransform.sizeDelta = new Vector2(pan_img_2.x, pan_img_2.y - adHeight);
        }
        
        Vector2 imagePos = topImage.GetComponent<RectTransform>().anchoredPosition;
        // Hides the top image moveY above where it started; targetY is the tween target for its
        // drop.
        topImage.GetComponent<RectTransform>().anchoredPosition = new Vector2(imagePos.x, imagePos.y + moveY);
        targetY = imagePos.y + transform.parent.GetComponent<RectTransform>().rect.height / 2f;
        // The tiny delay runs the entry on a later frame instead of inside Start.
        Invoke("PalyTopAnimation",0.0001f);
    }

    public void PalyTopAnimation()
    {
        useCells = tableview.GetVisibleCells();
        foreach (var item in useCells)
        {
            // Cells start at zero scale so CellAnimation can grow them.
            item.transform.localScale = new Vector3(0f, 0f, 0f);
        }

        // Repeats every 0.1 s, matching the 0.1 s stagger between cells growing.
        InvokeRepeating("playEnterSound", 0.1f, 0.1f);

        iTween.MoveTo(topImage, 
            iTween.Hash("y", targetY, "islocal", true, "time", 0.1f, "easeType", "easeOutQuint",
            "oncomplete", "CellAnimation", "oncompletetarget", gameObject));


        
    }

    void playEnterSound()
    {
        SaSFX.Current.PlayBubbleSound();
        // With no visible cells, the first sound also stops the repeating.
        if (index >= useCells.Count - 1)
        {
            CancelInvoke();

            return; 
        }

        index++;
    }

    void CellAnimation()
    {
        for (int i = 0; i != useCells.Count; i++)
        {
            ScaleToBig(i);
        }
    }

    void ScaleToBig(int index)
    {
        // Each cell grows to full size over 0.3 s, starting 0.1 s times its position later, so
        // cell 3 starts at 0.3 s.
        iTween.ScaleTo(useCells[index].gameObject,
            iTween.Hash("x", 1, "y", 1, "z", 1, "time", 0.3f, "delay", 0.1f * index,
            "easeType", "easeOutBack", "oncomplete", string.Empty));

    }

    void FadeOut(int index)
    {
        string overFunc = string.Empty;
        // Only the last cell's fade calls exitAnimationFinish, and it has the longest delay.
        if (index == useCells.Count - 1)
        {
            overFunc = "exitAnimationFinish";
        }
        // Each fade drives AlphaChage on the cell from 1 to 0 over 0.1 s after 0.08 s per
        // position; with 4 cells the last ends at 0.34 s.
        iTween.ValueTo(useCells[index].gameObject, iTween.Hash("from", 1, "to", 0, "onupdatetarget", useCells[index].gameObject, "onupdate", "AlphaChage"
                , "easeType", "linear", "time", 0.1f, "delay", 0.08f * index, "oncomplete", overFunc, "oncompletetarget", gameObject));
    }

    public void PalyEixtAnimation()
    {
        // Moves the top image back to where it started before the entry.
        float moveToY = targetY + moveY;
        iTween.MoveTo(topImage,
                iTween.Hash("y", moveToY, "islocal", true, "time", 0.3f, "easeType", "easeOutQuint"));
        for (int i = 0; i != useCells.Count; i++)
        {
            FadeOut(i);
        }
    }

    void exitAnimationFinish()
    {       
        if (finishCall != null)
        {
            finishCall();
        }     
    }
}
