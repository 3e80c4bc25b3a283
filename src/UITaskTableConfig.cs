/*
 * Plain data rows for task tables: a daily group with two task slots, and per-task duration
 * records for daily and termly tasks.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TableTool;


/// <summary>
/// Settings for two tasks are held in numbered fields, with taskNums and taskInterval alongside
/// them.
/// </summary>
public class DailyTaskGroup
{
    public int groupId;
    public int taskNums;
    public int taskInterval;
    public int task1Id;
    public int task1Time;
    public List<int> task1ExtArg1;
    public List<int> task1ExtArg2;
    public int task2Id;
    public int task2Time;
    public List<int> task2ExtArg1;
    public List<int> task2ExtArg2;
}

public class DailyTaskInfo
{
    public int taskId;
    public int duration;
    public int chances;
    public int weight;
}

public class TermlyTaskInfo
{
    public int taskId;
    public int duration;
}
