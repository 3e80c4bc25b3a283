/*
 * Exposes CRGDropEntry under the name GDropEntry, adding no members.
 */
using UnityEngine;

public class GDropEntry : CRGDropEntry
{
}
