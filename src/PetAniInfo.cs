/// <summary>
/// Names an animation together with its frame event method and its music.
/// </summary>
public class PetAniInfo
{
    public int id;
    //动画名字
    public string animationName = string.Empty;
    //帧事件方法名
    public string frameEvent = string.Empty;
    //动画音乐
    public string music = string.Empty;
}
