/*
 * Exposes CRElementMoveCtrl under the name ElementMoveCtrl, adding no members.
 */
using UnityEngine;
using DG.Tweening;

public class ElementMoveCtrl : CRElementMoveCtrl
{
}
