/*
 * Combines an avatar picker and a nickname editor around a UITableView. Awake registers the panel
 * as the table's data source and delegate, and Start builds one texture per avatar and marks the
 * current one as selected. Cells report taps through Selected, which updates the preview image and
 * reloads the table so only the chosen row shows its border. Save checks the name in the same way
 * as the rename panel, stores the name and the preview's avatar id, refreshes the map player and
 * friend ranking, then closes through the background exit animation. When that animation ends the
 * panel is destroyed and saveFinishCallback fires, unless Close cleared it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChooseHeadIconPanel : MonoBehaviour, UITableViewDelegate, UITableViewDataSource, ChooseHeadIconInterface
{
    /// <summary>
    /// Fires after the panel is destroyed, but only when the panel closes through Save, because
    /// Close nulls it first.
    /// </summary>
    public ChooseHeadIconFinishCallback saveFinishCallback;

    List<Texture> playerInfos;
    public UITableView tableView;
    public GameObject headIcon;

    public InputField inputFiled;
    public GameObject bgObj;
    public RawImage headIconRawImage;
    public Button saveButton;
    public Text tipsText;

    /// <summary>
    /// Zero-based row of the highlighted avatar; avatar ids are one-based, so id = selectedIndex +
    /// 1.
    /// </summary>
    private int selectedIndex = 0;

    private string nickName;
    private Animator animator;

    void Awake()
    {
        // The panel itself answers the table's cell, height and count queries.
        tableView.Datasource = this;
        tableView.Delegate = this;
    }

    void Start()
    {

        SaSFX.Current.PlayDialogPop();
        playerInfos = new List<Texture>();
        for (int i = 0; i < AvatarRes.Current.avatars.Length; ++i)
        {
            // Avatar ids start at 1, so row i holds avatar i + 1; with 3 avatars the rows show ids
            // 1, 2 and 3.
            playerInfos.Add(AvatarRes.Current.GetAvatar(i + 1));
        }

        // A picture value shorter than 10 characters is treated as a local avatar id. For longer
        // values the preview keeps its default texture and row 0 stays selected.
        if (SaFBData.Current.Account.picture.Length < 10)
        {
            //当前人物头像读取和保存，选中当前头像
            this.headIconRawImage.texture = AvatarRes.Current.GetAvatar(SaFBData.Current.Account.picture);
            selectedIndex = AvatarRes.Current.GetId(SaFBData.Current.Account.picture) - 1;
        }

        animator = inputFiled.transform.parent.GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public UITableViewCell CellForIndex(UITableView tableview, int index)
    {
        // Reuses a recycled cell when the table has one; otherwise it instantiates a new cell from
        // the headIcon prefab.
        HeadIconCell cell = tableView.DequeueReusableCell() as HeadIconCell;

        if (null == cell)
        {
            GameObject cellObj = Instantiate(headIcon);
            cell = cellObj.GetComponent<HeadIconCell>();
        }

        cell.SetData(playerInfos[index]);
        // Reused cells get their border reset here, so only the row equal to selectedIndex shows
        // it.
        cell.SetSelected(selectedIndex == index);
        return cell;
    }

    public float HeightForIndex(UITableView tableview, int index)
    {
        // Every row has the prefab's height.
        return headIcon.GetComponent<RectTransform>().sizeDelta.y;
    }

    public uint NumberOfCells(UITableView tableview)
    {
        return (uint)playerInfos.Count;
    }

    public void OnScrollChanged(Vector2 pos)
    {

    }

    public void Save()
    {
        nickName = inputFiled.text.Trim();

        if (string.IsNullOrEmpty(nickName))
        {
            showTextHint();
            return;
        }

        if ("player".Equals(nickName))
        {
            showTextHint();
            return;
        }

        SaSFX.Current.PlayButtonSound();

        SaFBData.Current.Account.name = nickName;
        // The id comes from the preview texture, not from selectedIndex, and is stored as a
        // string, so id 4 becomes "4".
        SaFBData.Current.Account.picture = AvatarRes.Current.GetId(headIconRawImage.texture) + "";

        SaFBData.Current.Save();
        // 修改当前玩家地图头像
        PlayerMoveAni player = TaskMapPanel.Current.player.GetComponent<PlayerMoveAni>();
        player.RefreshPlayerIcon();

        // 修改好友地图排行榜显示的头像
        UITaskOverFriends.RequestLevelRank();
        ClosePanel();
    }

    public void showTextHint()
    {
        SaSFX.Current.PlayRetrySound();
        saveButton.interactable = false;

        animator.SetBool("IsShake", true);

        tipsText.GetComponent<UnlockItemTips>().ShowTips(I2.Loc.ScriptLocalization.Get("Your name has been repeated"));
        tipsText.GetComponent<UnlockItemTips>().hideCallBack = () =>
        {
            animator.SetBool("IsShake", false);
            saveButton.interactable = true;
        };
    }

    public void Close()
    {
        SaSFX.Current.PlayButtonClose();
        saveFinishCallback = null;
        ClosePanel();
    }

    private void ClosePanel()
    {
        BgAnimation bgAnimate = bgObj.GetComponent("BgAnimation") as BgAnimation;
        bgAnimate.finishCall = new AnimationFinish(closeObj);
        bgAnimate.PalyEixtAnimation();

    }

    private void closeObj()
    {
        // Unity defers Destroy to the end of the frame, so the callback below still runs on a live
        // object.
        Destroy(gameObject);
        if (saveFinishCallback != null)
        {
            saveFinishCallback();
        }
    }

    public void Selected(int index)
    {
        selectedIndex = index;

        // Row 2 maps to avatar id 3 for the preview.
        this.headIconRawImage.texture = AvatarRes.Current.GetAvatar(selectedIndex + 1);

        // Rebuilds the visible cells so the old border clears and the new one shows.
        tableView.ReloadData();
    }
}
