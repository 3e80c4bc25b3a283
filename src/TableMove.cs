/*
 * Slides a toolbar panel up and down with iTween and coordinates what happens around each move.
 * Start records the resting local position. TableMoveUp raises the panel by its height minus 60
 * and by default calls OpenButton when done. TableMoveDown returns the panel to rest, shows the
 * DisButton blocker as it starts and by default runs PanelMove at the end. PanelMove and ResLoad
 * both notify refreshItem with index and pass x and index to the curBg and nextBg Bg1Move
 * components; PanelMove makes them move, while ResLoad repositions them and reopens the buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using DG;




public class TableMove : MonoBehaviour
{
    public GameObject BgPanel;

    public float x;
    public int index;
    private Vector3 pos;

    public RefreshItem refreshItem;
    public RefreshItem refresh;
    public float screenWidth;
    public delegate void RefreshItem(int index, bool isUnlock = true);
    /// <summary>
    /// 导航条升起之后，按钮场景界面将无法点击，覆盖一个、透明的罩面在最上层防止产生误操作
    /// </summary>
    public GameObject DisButton;
    public GameObject[] flyPos;

    public CellClicked cellClicked;
    public delegate void CellClicked();
    void Start()
    {
        pos = transform.localPosition;

    }
    public void TableMoveDown(string oncomplete = "PanelMove")
    {
        SaSFX.Current.PlayGetToolBarClose();
        iTween.MoveTo(gameObject, iTween.Hash("y", pos.y, "islocal", true, "easeType", "easeInOutExpo", "loopType", "none", "time", 0.5f, "onstart", "CloseButton", "oncomplete", oncomplete));
    }


    public void TableMoveUp(string oncomplete = "OpenButton")
    {
        SaSFX.Current.PlayGetToolBarOpen();
        // The target is relative to the current position, so a second call raises the panel again;
        // a panel 300 high rises 240 units on each call.
        iTween.MoveTo(gameObject, iTween.Hash("y", transform.localPosition.y + (GetComponent<RectTransform>().rect.height - 60), "islocal", true, "time", 0.5f, "easeType", "easeInOutExpo", "loopType", "none", "oncomplete", oncomplete));
    }


    /// <summary>
    /// 刷新
    /// </summary>
    public void Refresh()
    {
        if (refresh != null)
            refresh(index);
    }

    /// <summary>
    /// 面板切换
    /// </summary>
    public void PanelMove()
    {
        if (refreshItem != null)
            refreshItem(index);
        Bg1Move bg = (Bg1Move)BgPanel.transform.Find("curBg").GetComponent("Bg1Move");
        Bg1Move d = (Bg1Move)BgPanel.transform.Find("nextBg").GetComponent("Bg1Move");
        bg.distance = x;
        bg.index = index;
        bg.Move();
        d.distance = x;
        d.index = index;
        d.Move();
    }
    /// <summary>
    /// 切回来重新加载的时候图片变清晰
    /// </summary>
    public void ResLoad()
    {
        if (refreshItem != null)
            refreshItem(index);
        Bg1Move bg = (Bg1Move)BgPanel.transform.Find("curBg").GetComponent("Bg1Move");
        Bg1Move d = (Bg1Move)BgPanel.transform.Find("nextBg").GetComponent("Bg1Move");
        bg.distance = x;
        bg.index = index;
        bg.ChangPos();
        d.distance = x;
        d.index = index;
        d.ChangPos();
        OpenButton();
    }
    /// <summary>
    /// 向下拉时，按钮禁用
    /// </summary>
    public void CloseButton()
    {
        DisButton.SetActive(true);
        // Making it the last sibling draws the blocker above, and lets it catch taps on,
        // everything else under the same parent.
        DisButton.transform.SetAsLastSibling();
    }



    public void OpenButton()
    {
        DisButton.SetActive(false);
        if (cellClicked != null)
        {
            cellClicked();
        }
    }

}
