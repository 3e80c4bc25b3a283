/*
 * Exposes CRGBag under the name GBag, adding no members.
 */
using UnityEngine;

public class GBag : CRGBag
{
}
