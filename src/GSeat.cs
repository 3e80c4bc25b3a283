/*
 * Exposes CRGSeat under the name GSeat, adding no members.
 */
using UnityEngine;

public class GSeat : CRGSeat
{
}
