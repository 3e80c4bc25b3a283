/*
 * Exposes CRDoubleFAKBombCtrl under the name DoubleFAKBombCtrl, adding no members.
 */
using UnityEngine;
using DG.Tweening;

public class DoubleFAKBombCtrl : CRDoubleFAKBombCtrl
{

}
