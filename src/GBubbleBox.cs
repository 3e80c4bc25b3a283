/*
 * Exposes CRGBubbleBox under the name GBubbleBox, adding no members.
 */
using UnityEngine;

public class GBubbleBox : CRGBubbleBox
{
}
