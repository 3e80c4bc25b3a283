/*
 * Exposes CRGLeaf under the name GLeaf, adding no members.
 */
using UnityEngine;

public class GLeaf : CRGLeaf
{
}
