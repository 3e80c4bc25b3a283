/*
 * Exposes CRGMeadow under the name GMeadow, adding no members.
 */
using UnityEngine;
using DG.Tweening;

public class GMeadow : CRGMeadow
{
}
