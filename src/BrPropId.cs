using System.Collections.Generic;

#if DUPLICATE_DECLARATION // the built copy is in GameEnums.cs, with the members and values the callers use
// 游戏道具ID
public enum BrPropId {
  Hammer = 1,
  Growth,
  Shuffle,
  Teleport,
  WindMill,
  Flip,
  Bomb,
  Rocket,
  RowColBomb,
  RainbowBomb,
  CarBomb,
  PlaneBomb,
  HVRocket,
  HVRocketV,
  HVRocketH,
  ExTeleport,
  Move,
  Time,
  Coinx2,
  Scorex2,
  ExWindMill,
  ExFlip,
  ExDuplicate,
  MoveDown,
  BuyLife = 1002,
  Freeze,
  BuyCoin = 1001,

  // ServerID
  WinningCarPack1 = 25,
  WinningCarPack2 = 26,
  WinningCarPack3 = 27,
  WinningCarPack4 = 28,
  WinningPlanePack1 = 29,
  WinningPlanePack2 = 30,
  WinningPlanePack3 = 31,
  WinningPlanePack4 = 32,
  WinningMotobikePack1 = 38,
  WinningMotobikePack2 = 39,
  WinningMotobikePack3 = 40,
  WinningMotobikePack4 = 41,

  InfiLife = 9999,
  InfiBombHV2 = 9998,
  InfiBombArea2 = 9997,
  InfiBombColors = 9996,
}
#endif

public static class BrPropIdExt {

  static BrPropId sLastId = BrPropId.InfiLife;
  static List<BrPropId> allEventProps = null;
  /// <summary>
  /// sLastId is never reassigned here, so this branch always runs. Enum.GetValues orders members by
  /// value, so the result is the largest member.
  /// </summary>
  public static BrPropId Last () {
    if (sLastId == BrPropId.InfiLife) {
      var arr = System.Enum.GetValues (typeof (BrPropId));
      return (BrPropId) arr.GetValue (arr.Length - 1);
    }
    return sLastId;
  }

  public static bool IsInfinity (this BrPropId propId) {
    return propId == BrPropId.InfiLife
    || propId == BrPropId.InfiBombHV2 || propId == BrPropId.InfiBombArea2
    || BrPropId.InfiBombColors == propId;
  }

  /// <summary>
  /// Event packs are exactly the values 25–32 and 38–41. A new pack id must fall inside these
  /// ranges and also be added to GetAllEventProps, or the two disagree.
  /// </summary>
  public static bool IsEventProp (this BrPropId propId) {
    return (int) propId >= 25 && (int) propId <= 32 || (int) propId >= 38 && (int) propId <= 41;
  }

    public static List<BrProp> Contents (this BrPropId propId) {
        return SaGameConfig.GetWinningStreakItemPackageContents(propId);
    }

  /// <summary>
  /// Built once and cached. Every caller gets the same list instance, so changing it affects every
  /// later caller.
  /// </summary>
  public static List<BrPropId> GetAllEventProps () {
    if (allEventProps == null) {
      var tmp = new List<BrPropId> ();
      tmp.Add (BrPropId.WinningCarPack1);
      tmp.Add (BrPropId.WinningCarPack2);
      tmp.Add (BrPropId.WinningCarPack3);
      tmp.Add (BrPropId.WinningCarPack4);

      tmp.Add (BrPropId.WinningPlanePack1);
      tmp.Add (BrPropId.WinningPlanePack2);
      tmp.Add (BrPropId.WinningPlanePack3);
      tmp.Add (BrPropId.WinningPlanePack4);

      tmp.Add (BrPropId.WinningMotobikePack1);
      tmp.Add (BrPropId.WinningMotobikePack2);
      tmp.Add (BrPropId.WinningMotobikePack3);
      tmp.Add (BrPropId.WinningMotobikePack4);
      allEventProps = tmp;
    }
    return allEventProps;
  }
}
