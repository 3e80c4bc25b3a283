/*
 * Exposes CRGFlower under the name GFlower, adding no members.
 */
using UnityEngine;

public class GFlower : CRGFlower
{
}
