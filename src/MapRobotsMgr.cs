using System.Collections.Generic;

/// <summary>
/// Places the robots of the "jiqiren" table on the map around the player's highest level: the
/// first robot moves one level ahead of the player, the second stands on the player's level and the
/// rest stay behind on the levels already passed, one per level.
/// </summary>
public class MapRobotsMgr
{
    private static MapRobotsMgr instance = null;

    public static MapRobotsMgr Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new MapRobotsMgr();
            }
            return instance;
        }
    }

    public MapRobot[] Robots
    {
        get
        {
            List<RobotModel> models = UIDatasMgr.GetInstance().GetAllRobotData();
            int maxLevel = UIUserDatasMgr.getMaxStageLevel();
            List<MapRobot> robots = new List<MapRobot>();
            for (int i = 0; i < models.Count; i++)
            {
                MapRobot robot = new MapRobot();
                robot.picture = AvatarRes.Current.GetAvatarByIndex(models[i].pictureId);
                if (i == 0)
                {
                    robot.type = MapRobotType.CurMoving;
                    robot.levelId = maxLevel + 1;
                }
                else if (i == 1)
                {
                    robot.type = MapRobotType.CurFixed;
                    robot.levelId = maxLevel;
                }
                else
                {
                    robot.type = MapRobotType.PreFixed;
                    robot.levelId = maxLevel + 1 - i;
                    if (robot.levelId < 1)
                    {
                        break;
                    }
                }
                robots.Add(robot);
            }
            return robots.ToArray();
        }
    }
}
