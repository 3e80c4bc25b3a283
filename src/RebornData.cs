/// <summary>
/// Reward amounts granted for a given continue count.
/// </summary>
public class RebornData {
	//第几次复活
	public int rebornTimes = 0;
	//步数奖励
	public int stepBonus = 0;
	//时间奖励
	public int timeBonus = 0;
	//常规道具奖励
	public int itemBonus = 0;
	//特殊道具奖励
	public int item2Bonus = 0;
	//金币奖励
	public int coin = 0;

}
