/*
 * Exposes CRGStrawberry under the name GStrawberry, adding no members.
 */
using UnityEngine;

public class GStrawberry : CRGStrawberry
{
}
