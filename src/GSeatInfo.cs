/*
 * Exposes CRGSeatInfo under the name GSeatInfo, adding no members.
 */
using UnityEngine;

public class GSeatInfo : CRGSeatInfo
{
}
