/*
 * Exposes CRGButterfly under the name GButterfly, adding no members.
 */
using UnityEngine;

public class GButterfly : CRGButterfly
{
}
