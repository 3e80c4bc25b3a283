/*
 * Exposes CRGChain under the name GChain, adding no members.
 */
using UnityEngine;

public class GChain : CRGChain
{
}
