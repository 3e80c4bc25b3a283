/*
 * Exposes CRGMeadowBox under the name GMeadowBox, adding no members.
 */
using UnityEngine;
using DG.Tweening;

public class GMeadowBox : CRGMeadowBox
{
}
