/*
 * Declares a parameterless completion callback type and three small enums; in BombType, None,
 * CRBombH and CRBombV alias existing members.
 */
using UnityEngine;

public delegate void AnimationFinish();
public enum BombType
{
    Not = 0,
    Hor,
    Ver,
    Area,
    Plane,
    Squib,
    ActArea,
    Rainbow,
    ActHor,
    ActVer,
    None = Not,
    CRBombH = ActHor,
    CRBombV = ActVer,
}

public enum ArtTextAlign
{
    Center, Left, Right
}


public enum BannerTracker
{
    Banner,
    HBanner,
}
