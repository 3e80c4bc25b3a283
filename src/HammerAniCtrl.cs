/*
 * Exposes CRHammerAniCtrl under the name HammerAniCtrl, adding no members.
 */
using UnityEngine;
using DG.Tweening;

public class HammerAniCtrl : CRHammerAniCtrl
{
}
