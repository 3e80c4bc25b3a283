/*
 * Moves the object along the Bezier curve set by p0 to p3 by tweening a value from 0 to 1 over 0.8
 * s. It then calls flyEndCall, if set, and destroys itself.
 */
using DG;
using UnityEngine;

public class BoxFlyAni : MonoBehaviour {

    public FlyAniOver flyEndCall;

    public Vector3 p0;
    public Vector3 p1;
    public Vector3 p2;
    public Vector3 p3;

    void Start() {

    }

    public  void TaskBoxFlyAni() {
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", 0.8f,
            "onupdate", "BezierMove",
            "oncomplete", "FlyOver",
            "onupdatetarget", gameObject));
    }

    void BezierMove(float t) {
        transform.localPosition = DG.Utils.CalculateBezierPoint(t, p0, p1, p2, p3);
    }

    void FlyOver() {
        if(flyEndCall != null) {
            flyEndCall();
        }
        Destroy(gameObject);
    }

    // Update is called once per frame
    void Update() {

    }
}
