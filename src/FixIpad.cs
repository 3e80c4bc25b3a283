/*
 * Declares FixIpad as a subclass of CRFixIpad with no added members.
 */
using UnityEngine.U2D;
using UnityEngine;
using UnityEngine.UI;


public class FixIpad : CRFixIpad
{

}
