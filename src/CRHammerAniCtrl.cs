/*
 * Finishes a hammer prop once its animation ends: it clears the game's prop-in-use flag and starts
 * clearing the hit element. A bomb is flagged as exploding, and a rainbow bomb is given the most
 * numerous element to change. The bomb is also recorded as the touched element, with analysis
 * requested. Any other element goes through the chain-vanish path on its own. spadeElemet must be
 * set before the animation event fires.
 */
using UnityEngine;
using System.Collections.Generic;

public class CRHammerAniCtrl : MonoBehaviour
{
    [HideInInspector]
    public GIElement spadeElemet;

    // Use this for initialization
    void Start()
    {

    }

    public void HammerAnimationDone()
    {
        CRMgrGame.Instance.isUsingProp = false;
        if(spadeElemet.IsBomb())
        {
            spadeElemet.GetComponent<CRGBombs>().isbombing = true;
            if(spadeElemet.gElement.bombType == BombType.Rainbow)
            {
                spadeElemet.GetComponent<CRGBombs>().changeEle = GUtils.GetMaxNumElement();
            }
            CRMgrGame.Instance.BeginVanish();
            CRMgrGame.Instance.needToAnalysis = true;
            CRMgrGame.Instance.exchangeTouch = spadeElemet;
        }
        else
        {
            List<GIElement> lt = new List<GIElement>();
            lt.Add(spadeElemet);
            GUtils.VanishChainProcess(lt, true, false);
            CRMgrGame.Instance.BeginVanish();
        }
    }
}
