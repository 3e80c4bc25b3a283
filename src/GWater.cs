/*
 * Exposes CRGWater under the name GWater, adding no members.
 */
using UnityEngine;
using DG.Tweening;

public class GWater : CRGWater
{
}
