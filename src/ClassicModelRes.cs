/*
 * Serializable set of sprites and strings for one classic model.
 */
using UnityEngine;

[System.Serializable]
public class ClassicModelRes
{
    public SaClassicModel model;
    public Sprite haibao;
    public Sprite tipsSpr;
    public string titleStr;
    public string tipsStr;
    public Sprite blockImage;
}
