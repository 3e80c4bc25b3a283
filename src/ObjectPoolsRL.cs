/*
 * Declares ObjectPoolsRL as a subclass of CRObjectPoolsRL with no added members.
 */
using UnityEngine;
using UnityEngine.UI;
using DG;

public class ObjectPoolsRL : CRObjectPoolsRL
{

}
