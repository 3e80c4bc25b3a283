/*
 * Remembers one prop id in PlayerPrefs, where 0 means none, and uses it as the start-of-game tool.
 * A nonzero value enables the game-props prepare UI, which plays an animation before finishing.
 * GetGameStartAdTool returns the stored id. Completing or failing a level clears the stored id, so
 * it applies to a single game.
 */
using UnityEngine;
using Ixberex;

public class UITaskStartGameTools : UIBasicTask
{
	public UITaskStartGameTools()
    {
        taskId = 1010;
        taskName = "StartGameTools";
        taskMinLevel = 1;
    }
    public static UITaskStartGameTools Current
    {
		get
        {
            UITaskStartGameTools task = UITasksMgr.GetInstance().GetTaskById(1010) as UITaskStartGameTools;
            return task;
        }
    }
    public override bool hasGamePropsPrepareUI
    {
        get
        {
            // Any nonzero stored id counts as a tool.
            int tool = PlayerPrefs.GetInt("Task_" + taskId + "GameStartAdTool", 0);
            bool hasTool = tool != 0;
            return hasTool;
        }
    }
    public override void ShowGamePropsPrepareUI(UITask.TaskProcessFinishedCallback finishedCallback)
    {
        base.ShowGamePropsPrepareUI(finishedCallback);
        SaUIMgr.Current.ShowWinningStreakRaceAnimation(delegate()
        {
            finishedCallback();
        });
    }
    public void SetGameStartAdTool(BrPropId propId)
    {
        PlayerPrefs.SetInt("Task_" + taskId + "GameStartAdTool", (int)propId);
        SaAppMgr.SavePrefs();
    }
    /// <summary>
    /// hasTool is false when the stored value is 0, and that 0 is still cast to BrPropId.
    /// </summary>
    public BrPropId GetGameStartAdTool(ref bool hasTool)
    {
        int tool = PlayerPrefs.GetInt("Task_" + taskId + "GameStartAdTool", 0);
        hasTool = tool != 0;
        return (BrPropId)tool;
    }
    public void ClearGameStartAdTool()
    {
        PlayerPrefs.SetInt("Task_" + taskId + "GameStartAdTool", 0);
        SaAppMgr.SavePrefs();
    }
    public override void LevelCompletedProcess()
    {
       // Cleared on both outcomes so the tool does not carry into the next game.
       ClearGameStartAdTool();
    }
    public override void LevelFailedProcess()
    {
        ClearGameStartAdTool();
    }
}
