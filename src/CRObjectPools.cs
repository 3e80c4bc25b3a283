using UnityEngine;

/// <summary>
/// Pools of several prefabs by index (ObjectPools), the same as CRObjectPoolsRL.
/// </summary>
public class CRObjectPools : CRObjectPoolsRL
{
}
