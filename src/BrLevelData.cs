/// <summary>
/// Immutable per-level settings, built either from a level's JSON record or from a
/// ClassicLevelData. The JSON constructor reads each field with 0 passed as the fallback. It reads
/// the tool fields only when the device check allows them, and turns the ratio strings into digit
/// arrays. The classic constructor carries over only the first task and ratio1, and sets everything
/// else to zero, an empty string or null. Callers should therefore check the ratio arrays for null.
/// </summary>
public struct BrLevelData {
  public readonly int version;
  public readonly int levelId;
  public readonly int difficulty;
  public readonly int chapterId;
  public readonly int needStep;
  public readonly int needStep1;
  public readonly int initOpti;
  public readonly int dropOpti;
  public readonly float passRatio;
  public readonly int oneStarScore;
  public readonly int twoStarScore;
  public readonly int threeStarScore;
  public readonly int taskId1;
  public readonly int taskNeedNum1;
  public readonly int taskId2;
  public readonly int taskNeedNum2;
  public readonly int taskId3;
  public readonly int taskNeedNum3;
  public readonly int taskId4;
  public readonly int taskNeedNum4;
  public readonly int pretool1;
  public readonly int pretool2;
  public readonly int pretool3;
  public readonly int tool;
  public readonly int nextToolLevel;
  public readonly int stage;
  public readonly string guanka;
  public readonly int activity;
  public readonly int[] ratio1;
  public readonly int[] ratio2;

  /// <summary>
  /// Key order does not matter here; each field is looked up by name, so a missing key only leaves
  /// that field at its fallback.
  /// </summary>
  public BrLevelData (LitJson.JsonData data) {
    version = JsonHelper.GetInt(data, "version", 0);
    levelId = JsonHelper.GetInt(data, "levelId", 0);
    difficulty = JsonHelper.GetInt(data, "difficulty", 0);
    chapterId = JsonHelper.GetInt(data, "chapterId", 0);
    initOpti = JsonHelper.GetInt(data, "initOpti", 0);
    dropOpti = JsonHelper.GetInt(data, "dropOpti", 0);
    passRatio = JsonHelper.GetFloat(data, "passRatio", 0);
    needStep = JsonHelper.GetInt(data, "needStep", 0);
    needStep1 = JsonHelper.GetInt(data, "needStep1", 0);
    oneStarScore = JsonHelper.GetInt(data, "oneStarScore", 0);
    twoStarScore = JsonHelper.GetInt(data, "twoStarScore", 0);
    threeStarScore = JsonHelper.GetInt(data, "threeStarScore", 0);
    taskId1 = JsonHelper.GetInt(data, "taskId1", 0);
    taskNeedNum1 = JsonHelper.GetInt(data, "taskNeedNum1", 0);
    taskId2 = JsonHelper.GetInt(data, "taskId2", 0);
    taskNeedNum2 = JsonHelper.GetInt(data, "taskNeedNum2", 0);
    taskId3 = JsonHelper.GetInt(data, "taskId3", 0);
    taskNeedNum3 = JsonHelper.GetInt(data, "taskNeedNum3", 0);
    taskId4 = JsonHelper.GetInt(data, "taskId4", 0);
    taskNeedNum4 = JsonHelper.GetInt(data, "taskNeedNum4", 0);
    pretool1 = JsonHelper.GetInt(data, "pretool1", 0);
    pretool2 = JsonHelper.GetInt(data, "pretool2", 0);
    pretool3 = JsonHelper.GetInt(data, "pretool3", 0);
    // A low-end device gets no pet tools: the JSON tool values are ignored.
    if (BridgeMgr.IsLowEndDevice()) {
        // Both tool fields are zeroed together, so nextToolLevel is never kept without tool.
        tool = 0;
        nextToolLevel = 0;
    }else {
        tool = JsonHelper.GetInt(data, "tool", 0);
        nextToolLevel = JsonHelper.GetInt(data, "nextToolLevel", 0);
    }
    stage = JsonHelper.GetInt(data, "stage", 0);
    guanka = JsonHelper.GetString(data, "guanka");
    activity = JsonHelper.GetInt(data, "activity", 0);
    // ratio1 and ratio2 come out null when their strings are empty or absent, never as empty
    // arrays.
    ratio1 = ParseRatio(JsonHelper.GetString(data, "ratio1"));
    ratio2 = ParseRatio(JsonHelper.GetString(data, "ratio2"));
  }

  /// <summary>
  /// Builds the settings for classic play, where only one task and one ratio table matter. Steps,
  /// stars, tools and ids stay 0.
  /// </summary>
  public BrLevelData (ClassicLevelData classicData) {
    version = 0;
    levelId = 0;
    difficulty = 0;
    chapterId = 0;
    needStep = 0;
    needStep1 = 0;
    initOpti = 0;
    dropOpti = 0;
    passRatio = 0;
    oneStarScore = 0;
    twoStarScore = 0;
    threeStarScore = 0;
    taskId1 = classicData.taskId1;
    taskNeedNum1 = classicData.taskNeedNum1;
    taskId2 = 0;
    taskNeedNum2 = 0;
    taskId3 = 0;
    taskNeedNum3 = 0;
    taskId4 = 0;
    taskNeedNum4 = 0;
    pretool1 = 0;
    pretool2 = 0;
    pretool3 = 0;
    tool = 0;
    nextToolLevel = 0;
    stage = 0;
    guanka = string.Empty;
    activity = 0;
    // Arrays are reference types, so ratio1 shares the same int[] as classicData. readonly stops
    // reassigning the field but not writing its elements, and a change through either side is seen
    // by both.
    ratio1 = classicData.ratio1;
    // null here matches what ParseRatio returns for a missing string, so callers need one null
    // check for both constructors.
    ratio2 = null;
  }

  /// <summary>
  /// Maps each character to one element, so string length equals array length. For example, "302"
  /// gives {3, 0, 2}. A character with no numeric value, such as a letter or '-', gives -1.
  /// </summary>
  private static int[] ParseRatio (string str) {
    if (str != null && str.Length > 0) {
      var list = new int[str.Length];
      for (int i = 0; i < str.Length; i++) {
        list[i] = (int) char.GetNumericValue (str[i]);
      }
      return list;
    }
    return null;
  }
}
