/*
 * Exposes CRGFistGlove under the name GFistGlove, adding no members.
 */
using UnityEngine;

public class GFistGlove : CRGFistGlove
{
}
