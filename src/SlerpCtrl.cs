/*
 * Exposes CRSlerpCtrl under the name SlerpCtrl, adding no members.
 */
using UnityEngine;

public class SlerpCtrl : CRSlerpCtrl
{
}
