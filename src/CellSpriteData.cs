/*
 * Plain holder pairing a name string with a Unity Sprite.
 */
using UnityEngine;
public class CellSpriteData
{
    public string name;

    public Sprite image;
}
