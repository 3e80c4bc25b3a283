/*
 * Exposes CRUiGameObjectMoveCtrl under the name UiGameObjectMoveCtrl, adding no members.
 */
using UnityEngine;
using DG.Tweening;

public class UiGameObjectMoveCtrl : CRUiGameObjectMoveCtrl
{

}
