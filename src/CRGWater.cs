/*
 * Element with priority 1 and vanished, transed and canDisBySpade cleared; meadow boxes never
 * spawn onto its cells.
 */
using UnityEngine;

public class CRGWater : GIElement {
    public GSeatPass dir;

    private void Awake() {
        base.Awake();
        priority = 1;
        vanished = false;
        transed = false;
        canDisBySpade = false;
    }

    private void Start() {
        base.Start();
    }
}
