/*
 * Exposes CRGBombs under the name GBombs, adding no members.
 */
using UnityEngine;

public class GBombs : CRGBombs
{
	
}
