/*
 * Exposes CRGWoodIceSoil under the name GWoodIceSoil, adding no members.
 */
using UnityEngine;
using DG.Tweening;

public class GWoodIceSoil : CRGWoodIceSoil
{
}
