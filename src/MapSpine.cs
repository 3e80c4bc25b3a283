/*
 * Holds placement data for a spine entry in a chapter: integer position, rotation and visible
 * sizes, plus state, draw order and a skin name.
 */
using UnityEngine;

public class MapSpine {
    public int id;
    public int chapterId;
    public int spineId;
    public int spineState;
    public int visibleSizeUp;
    public int visibleSizeDown;
    public int posX;
    public int posY;
    public int posZ;
    public int rotationX;
    public int rotationY;
    public int rotationZ;
    public int order;
    public string skinName = string.Empty;
}
