/*
 * Exposes CRGCandy under the name GCandy, adding no members.
 */
using UnityEngine;

public class GCandy : CRGCandy
{
}
