/*
 * Exposes CRElementAniCtrl under the name ElementAniCtrl, adding no members.
 */
using UnityEngine;
using DG.Tweening;

public class ElementAniCtrl : CRElementAniCtrl
{

}
