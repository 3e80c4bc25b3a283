/*
 * Exposes CRGElement under the name GElement, adding no members.
 */
using UnityEngine;
using DG.Tweening;

public class GElement : CRGElement
{
}
