/*
 * Exposes CRGZhenzi under the name GZhenzi, adding no members.
 */
using UnityEngine;

public class GZhenzi : CRGZhenzi
{
}
