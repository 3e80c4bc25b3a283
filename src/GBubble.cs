/*
 * Exposes CRGBubble under the name GBubble, adding no members.
 */
using UnityEngine;

public class GBubble : CRGBubble
{
}
