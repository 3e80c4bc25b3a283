/*
 * Exposes CRTimeAndCollectShakeCtrl under the name TimeAndCollectShakeCtrl, adding no members.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TimeAndCollectShakeCtrl : CRTimeAndCollectShakeCtrl
{

}
