/*
 * Declares UnityMessenger as a subclass of CRUnityMessenger with no added members.
 */
using UnityEngine;

public class UnityMessenger : CRUnityMessenger
{

}
