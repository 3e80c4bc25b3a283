/*
 * Per-seat tutorial settings, guide prop id and deposit flag held as inspector data.
 */
using DG.Tweening;
using UnityEngine;

public class CRGSeatInfo : MonoBehaviour {
    public bool isTutorial;
    public int[] tutorialId;
    public bool[] isFinger;
    public GSeatPass[] moveDir;
    public int guidePropID;
    public bool initDeposit = true;
}
