/*
 * Exposes CRScoreEffectCtrl under the name ScoreEffectCtrl, adding no members.
 */
using UnityEngine;
using DG.Tweening;

public class ScoreEffectCtrl : CRScoreEffectCtrl
{
}
