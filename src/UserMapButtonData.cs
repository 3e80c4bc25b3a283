/*
 * Holds one map button's state in plain public fields, with no behaviour of its own.
 */
using DG;
using LitJson;
using UnityEngine;

//玩家地图数据
public class UserMapButtonData
{
    public int taskId;
    public int stars;
    public int lastStar;
    public int addStar;
    public bool isGold;
    public bool hasGold;
    public bool hasUserHeadIcon;
    public int difficulty;
    public MapButtonType type;
}
