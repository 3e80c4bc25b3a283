/*
 * Exposes CRGWall under the name GWall, adding no members.
 */
using UnityEngine;

public class GWall : CRGWall
{
}
