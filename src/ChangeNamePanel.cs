/*
 * Lets the player change the account nickname in a pop-up. Start plays the pop sound, shows the
 * account picture and caches the Animator on the input field's parent. Save trims and checks the
 * input, stores and saves it, refreshes the map player icon and re-requests the friend ranking,
 * then closes. Every close plays the background exit animation, and that animation's finish
 * callback destroys the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangeNamePanel : MonoBehaviour
{
    public InputField inputFiled;

    public GameObject bgObj;
    public Button saveButton;
    public Text tipsText;

    private string nickName;

    private Animator animator;
    public GameObject headIconObject;


    void Start()
    {

        SaSFX.Current.PlayDialogPop();
        //加载人物图片
        headIconObject.GetComponent<SaAvatar>().SetPicture(SaFBData.Current.Account.picture);

        animator = inputFiled.transform.parent.GetComponent<Animator>();
    }

    public void Save()
    {
        // Trimming first means an entry of only spaces becomes empty and is rejected below.
        nickName = inputFiled.text.Trim();

        if (string.IsNullOrEmpty(nickName))
        {
            showTextHint();
            return;
        }

        // The exact text "player" is rejected like an empty name; the comparison is
        // case-sensitive, so "Player" passes.
        if ("player".Equals(nickName))
        {
            showTextHint();
            return;
        }
        SaSFX.Current.PlayButtonSound();

        SaFBData.Current.Account.name = nickName;



        SaFBData.Current.Save();
        // 修改当前玩家地图名称
        PlayerMoveAni player = TaskMapPanel.Current.player.GetComponent<PlayerMoveAni>();
        player.RefreshPlayerIcon();

        // 修改好友地图排行榜显示的名字
        UITaskOverFriends.RequestLevelRank();
        ClosePanel();
    }

    public void showTextHint()
    {
        SaSFX.Current.PlayRetrySound();
        // Save stays disabled until the tip finishes hiding, when the callback also stops the
        // shake.
        saveButton.interactable = false;

        animator.SetBool("IsChangeNameShake", true);
        tipsText.GetComponent<UnlockItemTips>().ShowTips(I2.Loc.ScriptLocalization.Get("Your name has been repeated"));
        tipsText.GetComponent<UnlockItemTips>().hideCallBack = () =>
        {
            animator.SetBool("IsChangeNameShake", false);
            saveButton.interactable = true;
        };
    }

    public void Close()
    {
        SaSFX.Current.PlayButtonClose();
        ClosePanel();
    }

    private void ClosePanel()
    {
        BgAnimation bgAnimate = bgObj.GetComponent("BgAnimation") as BgAnimation;
        bgAnimate.finishCall = new AnimationFinish(closeObj);
        bgAnimate.PalyEixtAnimation();

    }

    /// <summary>
    /// Runs as the exit animation's finish callback, so the panel object lives until that animation
    /// ends.
    /// </summary>
    private void closeObj()
    {
        Destroy(gameObject);
    }
}
