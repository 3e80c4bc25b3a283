/*
 * Exposes CRGDwarf under the name GDwarf, adding no members.
 */
using UnityEngine;
using Spine.Unity;

public class GDwarf : CRGDwarf
{
}
