/*
 * Exposes CRGFillRand under the name GFillRand, adding no members.
 */
using UnityEngine;
using DG.Tweening;

public class GFillRand : CRGFillRand
{
}
