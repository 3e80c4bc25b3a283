/*
 * Exposes CRBezierCtrl under the name BezierCtrl, adding no members.
 */
using UnityEngine;

public class BezierCtrl : CRBezierCtrl
{

}
