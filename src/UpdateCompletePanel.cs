/*
 * Shows this version's update coin bonus. On Claim it adds the bonus to the player's coins, flies
 * a coin icon to the top counter, and plays exit animation type 8. One second after that animation
 * it runs callback and destroys the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpdateCompletePanel : MonoBehaviour
{
	public Text coinsNumText;
	public GameObject starCoinObj;
	public GameObject bgObject;

	public UpdateCompleteCallback callback;

	void Start()
    {
		SaSFX.Current.PlayDialogPop();

        coinsNumText.text = SaGameConfig.GetUpdateBonusThisVersion().ToString();
    }

    void Update()
    {
    }

    public void Claim()
    {
        SaSFX.Current.PlayButtonSound();
        int coin = SaGameConfig.GetUpdateBonusThisVersion();
        UIUserDatasMgr.SetCoin(UIUserDatasMgr.GetInstance().Coins + coin, true, true);

        GameObject coinsTopObj = TaskMapPanel.Current.TempCoinObj;
        SaUIMgr.Current.ShowGetCoinsFlyCoinsIconToTop(starCoinObj.transform.position, coinsTopObj.transform.position, BrPropId.Coins);

        Close();
        // Recorded after Close starts; destruction waits for the exit animation plus CloseObj's
        // one-second delay.
        SaStaRecord.TDOnReward(coin, "update");
    }

	private void Close()
	{
		BgAnimation bgAnimation = (BgAnimation)bgObject.GetComponent("BgAnimation");
		bgAnimation.enterAnimationType = 8;
		bgAnimation.finishCall = new AnimationFinish(CloseObj);
		bgAnimation.PalyEixtAnimation();
	}

	private void CloseObj()
	{
		Invoke("DestroyPanel", 1f);
	}

	private void DestroyPanel()
	{
		if (null != callback)
		{
			callback();
		}
		Destroy(this.gameObject);
	}

}
