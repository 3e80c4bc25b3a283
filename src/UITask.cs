/*
 * Base class for tasks that pass through the UI phases named in ProcessType, such as app launch,
 * start notification, back-to-map progress, game start and level end. Each phase pairs a has flag,
 * which returns false here so a subclass opts in by overriding it, with a Show method that stores
 * the caller's finished callback in a protected field. Lifecycle hooks such as OnAccept, OnStart,
 * OnRestart, OnUpdateTime and the level-result hooks are empty defaults. Identity, priorities and
 * flags are public fields; the coins and daily tasks set their app-launch group and priority in
 * their constructors.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Ixberex;
using TableTool;

public class UITask
{
    /// <summary>
    /// Each phase except BackToMapNotification has a matching priority field below.
    /// </summary>
    public enum ProcessType
    {
        OnAppLaunch,

        BackToMapProgress,
        BackToMapNotification,

        StartNotification,

        GameStartTarget,

        EndMajorBonus,
        EndMinorBonus,
        EndProgress
    };
    
    /// <summary>
    /// The coins and daily tasks build their PlayerPrefs keys from this id, as
    /// Task_&lt;taskId&gt;_..., and pass it to the task manager.
    /// </summary>
    public int taskId;
    public string taskName = string.Empty;
    /// <summary>
    /// Defaults to 1, and taskMapButtonChestLevel returns it unless overridden.
    /// </summary>
    public int taskMinLevel = 1;
    public int taskAppLaunchGroup;
    public int taskAppLaunchPriority;
    public int taskBackToMapProgressPriority;
    public int taskStartNotificationPriority;
    public int taskGameStartTargetPriority;
    public int taskEndMajorBonusPriority;
    public int taskEndMinorBonusPriority;
    public int taskEndProgressPriority;
    /// <summary>
    /// The coins task holds this true until a server-time callback arrives.
    /// </summary>
    public bool isAppLaunchNotificationWaitingForLoad;
    public bool isAppLaunchForceToShow;
    /// <summary>
    /// Set by GenTaskButtonInMap to the button it creates.
    /// </summary>
    public GameObject currentTaskButton;
    public bool isRepeat;
    public bool isCountDown;
    //use for set starting prepare gameProps
    public UITaskItem requireTaskItem;
    /// <summary>
    /// Empty here; each subclass returns its own type string.
    /// </summary>
    public virtual string taskType
    {
        get
        {
            return string.Empty;
        }
    }

    public virtual int countDownTimes
    {
        get
        {
            return 0;
        }
    }

    public virtual int taskMapButtonChestLevel
    {
        get
        {
            return taskMinLevel;
        }
    }
    /// <summary>
    /// Null by default.
    /// </summary>
    public virtual List<int> taskMapButtonChestLevels
    {
        get
        {
            return null;
        }
    }

    /// <summary>
    /// Every has flag from here on returns false, so a task takes part in a phase only when its
    /// subclass overrides the flag.
    /// </summary>
    public virtual bool hasAppLaunchNotificationUI
    {
        get
        {
            return false;
        }
    }

    public virtual bool hasChestIconOnMapButton
    {
        get
        {
            return false;
        }
    }

    public virtual bool hasMultipleChestIconsOnMapButton
    {
        get
        {
            return false;
        }
    }

    public virtual bool hasTaskIconOnMapButton
    {
        get
        {
            return false;
        }
    }

    public virtual bool hasTaskButtonInMap
    {
        get
        {
            return false;
        }
    }
    
    public virtual bool hasStartNotificationUI
    {
        get
        {
            return false;
        }
    }

    public virtual bool hasBackToMapProgressUI
    {
        get
        {
            return false;
        }
    }

    public virtual bool hasBackToMapProgressUIAfterNewLevel
    {
        get
        {
            return false;
        }
    }

    public virtual bool hasGameStartTargetUI
    {
        get
        {
            return false;
        }
    }

    public virtual bool hasGamePropsPrepareUI
    {
        get
        {
            return false;
        }
    }

    public virtual bool hasEndMajorBonusUI
    {
        get
        {
            return false;
        }
    }

    public virtual bool hasEndMinorBonusUI
    {
        get
        {
            return false;
        }
    }
    
    public virtual bool hasEndProgressUI
    {
        get
        {
            return false;
        }
    }

    public virtual bool hasTempItemsInGame
    {
        get
        {
            return false;
        }
    }

    public virtual bool hasTaskProgressInGame
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// Lifecycle hooks are empty, so a subclass overrides only the ones it needs.
    /// </summary>
    public virtual void OnAccept()
    {

    }

    public virtual void OnPurchaseSuccessed()
    {

    }
    
    public virtual void OnStart()
    {

    }
    
    public virtual void OnEnterBackground()
    {

    }

    public virtual void OnRestart()
    {

    }

    public virtual void OnUpdateTime()
    {

    }
    
    public virtual void OnLevelUp() 
    {
        
    }
    
    public virtual void OnOpenSystemPush()
    {
        
    }
    
    public virtual void OnCheckPushRetain()
    {
        
    }

    public virtual GameObject GenTaskButtonInMap()
    {
        // Looks up a button for this task's name through UITasksData and keeps it in
        // currentTaskButton.
        currentTaskButton = UITasksData.GetInstance().GenTaskButtonByTaskName(taskName);
        return currentTaskButton;
    }

    public virtual Sprite GenTaskIconOnMapButton()
    {
        // Icon lookup by the same task name.
        Sprite sprite = UITasksData.GetInstance().GetTaskIconByTaskName(taskName);
        return sprite;
    }

    public virtual void ShowAppLaunchNotificationUI(TaskProcessFinishedCallback finishedCallback)
    {
        // Each Show method here only stores finishedCallback; calling it is left to the overriding
        // code.
        showAppLaunchNotificationUICallback = finishedCallback;
    }

    public virtual void ShowStartNotificationUI(TaskProcessFinishedCallback finishedCallback)
    {
        showStartNotificationUICallback = finishedCallback;
    }

    public virtual void DoBackToMapInit()
    {

    }

    public virtual void ShowBackToMapProgressUI(TaskProcessFinishedCallback finishedCallback)
    {
        showBackToMapProgressUICallback = finishedCallback;
    }

    public virtual void ShowBackToMapProgressUIAfterNewLevel(TaskProcessFinishedCallback finishedCallback)
    {
        showBackToMapProgressUIAfterNewLevelCallback = finishedCallback;
    }

    public virtual void ShowGameStartTargetUI(TaskProcessFinishedCallback finishedCallback)
    {
        showGameStartTargetUICallback = finishedCallback;
    }

    public virtual void ShowGamePropsPrepareUI(TaskProcessFinishedCallback finishedCallback)
    {
        showGamePropsPrepareUICallback = finishedCallback;
    }

    public virtual void ShowEndMajorBonusUI(TaskProcessFinishedCallback finishedCallback)
    {
        showEndMajorBonusUICallback = finishedCallback;
    }

    public virtual void ShowEndMinorBonusUI(TaskProcessFinishedCallback finishedCallback)
    {
        showEndMinorBonusUICallback = finishedCallback;
    }

    public virtual void ShowEndProgressUI(TaskProcessFinishedCallback finishedCallback)
    {
        showEndProgressUICallback = finishedCallback;
    }

    public virtual void LevelCompletedProcess()
    {

    }

    public virtual void LevelFailedProcess()
    {

    }
    
    public virtual void DoGameStartInit()
    {

    }

    public virtual void DoFirstStepFinishedInit()
    {

    }

    public virtual void GetTempItemsInGame(out UITaskItem tempItem, out int count)
    {
        // By default there is no temporary item and the count is 0.
        tempItem = UITaskItem.ITEM_NONE;
        count = 0;
    }
    
    public virtual Sprite GetTaskIcon()
    {
        return null;
    }

    public virtual Sprite GetTaskProgressItemIcon()
    {
        return null;
    }

    public virtual int GetTaskProgressItemNum()
    {
        // 0 progress items by default; the coins and daily tasks return 1.
        return 0;
    }

    public virtual GameObject GetTaskIconObject()
    {
        return null;
    }

    public virtual GameObject GetTaskProgressItemIconObject()
    {
        return null;
    }

    /// <summary>
    /// Parameterless callback a phase's UI invokes when done; one field per phase holds the pending
    /// callback.
    /// </summary>
    public delegate void TaskProcessFinishedCallback();
    protected TaskProcessFinishedCallback showAppLaunchNotificationUICallback;
    protected TaskProcessFinishedCallback showStartNotificationUICallback;
    protected TaskProcessFinishedCallback showBackToMapProgressUICallback;
    protected TaskProcessFinishedCallback showBackToMapProgressUIAfterNewLevelCallback;
    protected TaskProcessFinishedCallback showBackToMapNotificationUICallback;
    protected TaskProcessFinishedCallback showGameStartTargetUICallback;
    protected TaskProcessFinishedCallback showGamePropsPrepareUICallback;
    protected TaskProcessFinishedCallback showEndMajorBonusUICallback;
    protected TaskProcessFinishedCallback showEndMinorBonusUICallback;
    protected TaskProcessFinishedCallback showEndProgressUICallback;
}
