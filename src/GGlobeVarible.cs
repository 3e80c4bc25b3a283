/*
 * Shared state kept on one static instance: level and chapter ids that start at 1, an open
 * position and several flags.
 */
using UnityEngine;

public class GGlobeVarible
{
    public static GGlobeVarible Instance = new GGlobeVarible();

    public float r;

    //展示关卡id
    public int levelIndex = 1;

    public int charpterId = 1;
    public Vector3 OpenVector = Vector3.zero;

    //boss放弃战斗
    public bool isGiveUp;

    //返回界面
    public bool isGameBack;

    public bool isShowTask = true;
}
