/*
 * Adds no members of its own, inheriting CRBridgeData's sprite lookup and static Current.
 */
using UnityEngine;
using DG;

public class BridgeData : CRBridgeData {
}
