/*
 * Declares MoveLoop as a subclass of CRMoveLoop with no added members.
 */
using UnityEngine;
using UnityEngine.UI;


public class MoveLoop : CRMoveLoop
{

}
