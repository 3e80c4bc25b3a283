/*
 * Exposes CRElememtUi under the name ElememtUi, adding no members.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ElememtUi : CRElememtUi
{
	
}
