/*
 * Holds a map button's ids, which link it to a chapter and a task, plus its position and scale.
 */
using UnityEngine;

public class MapButton {
    public int buttonId;
    public int chapterId;
    public int taskId;
    public float x;
    public float y;
    public float scaleX;
    public float scaleY;
    public float scaleZ;
}
