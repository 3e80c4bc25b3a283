/*
 * Declares ObjectPools as a subclass of CRObjectPools with no added members.
 */
using UnityEngine;


public class ObjectPools : CRObjectPools
{

}
