/*
 * Declares ObjectPool as a subclass of CRObjectPool with no added members.
 */
using UnityEngine;
using EventCoroutine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class ObjectPool : CRObjectPool
{

}
