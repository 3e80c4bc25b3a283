/*
 * Moves its GameObject along a Bezier curve over a set time. DoBezier stores the control points
 * and restarts the clock, and Update advances the point each frame. It can optionally turn the
 * object to face its direction of travel. When time runs out, it snaps the object to the last
 * point and, if asked, resets its rotation once.
 */
using UnityEngine;
using System.Collections.Generic;

public class CRBezierCtrl : MonoBehaviour {
	List<Vector3> posList;
	float moveTime = 1;
	bool isTanDir;
	float angleOffset = 0;
	bool resetAngle = false;

	float dt;
	bool isMoving = false;
	bool canResetAngle = true;
	// Use this for initialization
	void Start () {
	}

	/// <summary>
	/// Calling again during a move replaces the path and starts over from dt 0, beginning at the
	/// object's current position.
	/// </summary>
	public void DoBezier(List<Vector3> _posList, float _moveTime = 1f, bool _isTanDir=false, float _angleOffset = 0, bool _resetAngle = false) {
		posList = _posList;
		moveTime = _moveTime;
		isTanDir = _isTanDir;
		angleOffset = _angleOffset;
		resetAngle = _resetAngle;

		dt = 0f;
		isMoving = true;
		canResetAngle = true;
	}

	// Update is called once per frame
	void Update () {
		if (isMoving) {
			// dt is checked before it grows. With moveTime 1, a frame at dt 0.98 plus 0.05
			// evaluates the curve at t 1.03, and the next frame snaps to the last point.
			if (dt > moveTime) {
				transform.position = posList[posList.Count - 1];
				isMoving = false;
			} else {
				dt += Time.deltaTime;

				Vector3 oldPos = transform.position;
				Vector3 pos = GUtils.CalculateBezierPoint(dt / moveTime, posList);
				transform.position = pos;

				if (isTanDir) {
					// The heading comes from this frame's displacement. Subtracting 90 makes
					// motion along +y give no rotation: moving straight up, Atan2 gives 90, so the
					// z angle is 0 plus angleOffset.
					Vector3 tanPos = pos - oldPos;
					float dAngle = Mathf.Atan2(tanPos.y, tanPos.x)*180/Mathf.PI;
					transform.localEulerAngles = new Vector3(0, 0, -90 + dAngle + angleOffset);
				}
			}
		} else {
			// canResetAngle makes the reset happen once per DoBezier, not on every idle frame.
			if (canResetAngle) {
				canResetAngle = false;
				if (resetAngle) {
					transform.localEulerAngles = Vector3.zero;
				}
			}
		}
	}
}
