/*
 * Exposes CRCounterEffect under the name CounterEffect, adding no members.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;

public class CounterEffect : CRCounterEffect
{
}
