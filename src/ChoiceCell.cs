/*
 * Table cell in the pet picker that shows one pet's name, head, selection mark and tool count, and
 * reports its pet id when clicked. SetData must run before OnClick, since id is filled only there.
 * Unlocked pets get a Spine head and a clickable button; locked ones get a static image and a
 * disabled button.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using DG.Tweening;
using Spine.Unity;

public class ChoiceCell : UITableViewCell
{
    public delegate void del(int id);
    public del callBack;
    public Image headImage;
    public SkeletonGraphic headAni;
    public Text name;
    public Text level;
    public Image gou;
    public GameObject redBg;
    public Text toolNumt;


    /// <summary>
    /// Pet id from the last SetData; it is what OnClick reports, not the row index.
    /// </summary>
    private int id;

    public void SetData(PetModel data, bool isUnlock)
    {
        id = data.id;
        name.text = ScriptLocalization.Get("Name") + " : " + data.petName;

        // An unlocked pet shows its animated head with the pet's head skin; Initialize(true)
        // rebuilds the graphic so the new skin takes effect.
        if (isUnlock)
        {
            headImage.gameObject.SetActive(false);
            headAni.gameObject.SetActive(true);
            headAni.GetComponent<SkeletonGraphic>().initialSkinName = data.headSkin;
            headAni.GetComponent<SkeletonGraphic>().Initialize(true);

            GetComponent<Button>().interactable = true;
        }
        else
        {
            headImage.gameObject.SetActive(true);
            headAni.gameObject.SetActive(false);
            GetComponent<Button>().interactable = false;
        }

        int num = UIUserDatasMgr.GetInstance().GetToolsNumByPetId(id);

        // The red badge shows only when the pet has at least one tool; the count text is set even
        // when it is zero.
        redBg.SetActive(num != 0 ? true : false);
        toolNumt.text = num.ToString();
    }

    public void SetSelected(bool isShow)
    {
        gou.gameObject.SetActive(isShow);
        if (isShow)
        {
            // A selected cell loops its head animation; deselecting clears tracks, which stops it.
            headAni.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, "animation_normal", true);
        }
        else
        {
            headAni.GetComponent<SkeletonGraphic>().AnimationState.ClearTracks();
        }
    }

    /// <summary>
    /// Named as the iTween onupdate target used by the list fade-out, it sets the whole cell's
    /// alpha through its CanvasGroup.
    /// </summary>
    public void AlphaChage(float t)
    {
        transform.GetComponent<CanvasGroup>().alpha = t;
    }

    public void OnClick()
    {
        if (callBack != null)
            callBack(id);
    }
}
