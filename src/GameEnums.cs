/// <summary>
/// Null is 0, so a default or unset field means no bomb effect.
/// </summary>
public enum BombVanishType
{
    Null = 0,
    Row1 = 1,
    Col1 = 2,
    Area = 3,
    BigArea = 4,
    Cross = 5,
    Row3 = 6,
    Col3 = 7,
    Rainbow1 = 8,
    Rainbow2 = 9,
    Plane = 10,
    Basic = 11,
}

public enum BoxAndDonutType
{
    NoCanGet = 0,
    CanGet = 1,
    HaveGet = 2,
}

public enum BrGameEvent
{
    StateChanged = 1,
    QuitGame = 2,
    ProcessProps = 3,
}

public enum BrGameState
{
    Init = 0,
    Prepare = 1,
    Playing = 2,
    Paused = 3,
    Won = 4,
    Balance = 5,
    Over = 6,
}

/// <summary>
/// Values start at 1, so default(BrPlayModel) is 0, which matches no member. The same holds for
/// BrGameEvent, BrUIEvent, NoticeType, SaRankPeriod and SaClassicModel.
/// </summary>
public enum BrPlayModel
{
    Normal = 1,
    CollectsBomb = 2,
    CollectsCandyYellow = 3,
    TimeScore = 4,
    DropCollect = 5,
}

/// <summary>
/// Numbers are explicit and not contiguous: 36 and 37 are unassigned. A cast from a stored int can
/// therefore produce an undefined member, and Enum.IsDefined returns false for it.
/// </summary>
public enum BrPropId
{
    InfiLife = 1,
    Life = 2,
    BombHV2 = 3,
    BombArea2 = 4,
    BombColors = 5,
    GHammer = 6,
    GTrain = 7,
    GRocket = 8,
    GBombColors = 9,
    GBombArea = 10,
    GRefresh = 11,
    InfiBombHV2 = 12,
    InfiBombArea2 = 13,
    InfiBombColors = 14,
    Coins = 15,
    WinningBombSmall = 16,
    WinningBombH = 17,
    WinningBombV = 18,
    WinningBombArea = 19,
    WinningExtraStep1 = 20,
    ABombColors = 21,
    ABombHV1 = 22,
    ABombArea = 23,
    WinningExtraStep2 = 24,
    WinningCarPack1 = 25,
    WinningCarPack2 = 26,
    WinningCarPack3 = 27,
    WinningCarPack4 = 28,
    WinningPlanePack1 = 29,
    WinningPlanePack2 = 30,
    WinningPlanePack3 = 31,
    WinningPlanePack4 = 32,
    CollectBombs = 33,
    CollectYellows = 34,
    CollectGreens = 35,
    WinningMotobikePack1 = 38,
    WinningMotobikePack2 = 39,
    WinningMotobikePack3 = 40,
    WinningMotobikePack4 = 41,
}

public enum BrRebornType
{
    NoReborn = 0,
    CoinReborn = 1,
    VideoReborn = 2,
}

public enum BrUIEvent
{
    Continue = 1,
    QuitGame = 2,
}

public enum ButtonType
{
    Disablied = 0,
    Activate = 1,
    Perfect = 2,
}

public enum CountType
{
    Not = 0,
    Hor = 1,
    Ver = 2,
}

public enum FendetecGameShowStickeePosition
{
    BottomLeft = 0,
    BottomRight = 1,
    MiddleLeft = 2,
    MiddleRight = 3,
    TopLeft = 4,
    TopRight = 5,
}

public enum DrinkType
{
    Apple = 0,
    Pear = 1,
    Insect = 2,
}

public enum FairyAnimType
{
    Common = 0,
    Special = 1,
    Combo = 2,
    Collect = 3,
    Win = 4,
    Lose = 5,
    Release = 6,
}

public enum FairyPropType
{
    None = 0,
    All = 1,
    Random = 2,
    Plane = 3,
    HorVer = 4,
    Area = 5,
    Hor = 6,
    Ver = 7,
}

public enum FillType
{
    Common = 0,
    BlackBean = 1,
    WhiteBean = 2,
    HalfEgg = 3,
    FullEgg = 4,
    WoodBox = 5,
    WoodBoxH = 6,
    WoodBoxV = 7,
    WoodBoxA = 8,
    WoodBoxP = 9,
    WoodBoxP2 = 10,
    Plane1 = 11,
    Plane2 = 12,
    WhiteBean2 = 13,
    WhiteBean3 = 14,
    BombH = 15,
    BombV = 16,
    BombArea = 17,
    BombHV = 18,
    BombHVA = 19,
    Nut1 = 20,
    Nut2 = 21,
    Nut3 = 22,
    ColorCandy = 23,
}

/// <summary>
/// Directions run 0 to 3 in counterclockwise order, so the opposite of d is (d + 2) % 4. For
/// example, Left 1 gives Right 3.
/// </summary>
public enum FistGloveDir
{
    Up = 0,
    Left = 1,
    Down = 2,
    Right = 3,
}

/// <summary>
/// Up, Down, Left and Right are single bits and every other member is their OR. For example
/// Vertical 3 is Up|Down, VerticalLeft 7 is Up|Down|Left and All is 15. All sixteen values from 0
/// to 15 are named, so any combination of the four bits casts to a member. The enum has no Flags
/// attribute, so test a side with (pass &amp; GSeatPass.Left) != 0 rather than by equality.
/// </summary>
public enum GSeatPass
{
    None = 0,
    Up = 1,
    Down = 2,
    Left = 4,
    Right = 8,
    Vertical = 3,
    Horizontal = 12,
    UpLeft = 5,
    UpRight = 9,
    DownLeft = 6,
    DownRight = 10,
    All = 15,
    VerticalLeft = 7,
    VerticalRight = 11,
    HorizontallUp = 13,
    HorizontalDowm = 14,
}

public enum Gender
{
    UNKNOW = 0,
    MALE = 1,
    FEMALE = 2,
}

public enum GoldReserveState
{
    open = 0,
    succeed = 1,
    safefull = 2,
}

public enum GuideType
{
    none = 0,
    game = 1,
    prop = 2,
    caitangzhi = 3,
    zhalan = 4,
    bingkuai = 5,
    qiaokeli = 6,
    yuansudai = 7,
    shuiguodai = 8,
    paopao = 9,
    guideSpine = 10,
}

/// <summary>
/// Select is 0, so a default-initialized value reads as Select.
/// </summary>
public enum IsSelect
{
    Select = 0,
    NotSelect = 1,
}

#if DUPLICATE_DECLARATION // the built copy is in CRGTrGravity.cs, beside its only user
/// <summary>
/// Null is the default value and stays separate from the explicit Not.
/// </summary>
public enum JudgeTransType
{
    Null = 0,
    Not = 1,
    Can = 2,
}
#endif

public enum LeaderboardStatus
{
    None = 0,
    Loading = 1,
    Empty = 2,
    Error = 3,
}

public enum LevelType
{
    None = 0,
    DropFruit = 1,
    DropElem = 2,
    Spawn = 3,
    Collect = 4,
}

public enum MapButtonType
{
    Lock = 0,
    Unlock = 1,
    Select = 2,
}

public enum MapRobotType
{
    PreFixed = 0,
    CurFixed = 1,
    CurMoving = 2,
}

/// <summary>
/// Same numbering as FistGloveDir, so (d + 2) % 4 gives the opposite side here too.
/// </summary>
public enum MeadowBoxDir
{
    Up = 0,
    Left = 1,
    Down = 2,
    Right = 3,
}

public enum MeadowType
{
    Normal = 0,
    Color = 1,
    Question = 2,
}

public enum NoticeType
{
    DailyRetain = 1,
    Wakeup = 2,
    DailyReward = 3,
    FBHeart = 4,
    SatRetain = 5,
    FBCrossLevel = 6,
}

public enum RefreshUIType
{
    Coins = 0,
    Hearts = 1,
    Stars = 2,
    Potions = 3,
}

public enum SaAdType
{
    None = 0,
    Interstitial = 1,
    RewardedVideo = 2,
    Native = 3,
    Invalid = -1,
    SelfAd = 4,
}

public enum SaAnchorPos
{
    Left = 0,
    Center = 1,
    Right = 2,
}

public enum SaCacheType
{
    None = 0,
    Memory = 1,
    Disk = 2,
}

public enum SaClassicModel
{
    Drop = 1,
    Time = 2,
}

public enum SaGameRequestFilter
{
    SaGameRequestFilterNone = 0,
    SaGameRequestFilterAppUsers = 1,
    SaGameRequestFilterAppNonUsers = 2,
}

public enum SaMailAttachmentType
{
    SaMailAttachmentTypeUnkown = 0,
    SaMailAttachmentTypeCoin = 1,
    SaMailAttachmentTypeHeart = 2,
    SaMailAttachmentTypeTool = 3,
}

public enum SaMailSystemType
{
    SaMailSystemTypeUnkown = 0,
    SaMailSystemTypeRewardLogin = 1,
    SaMailSystemTypeRewardShare = 2,
    SaMailSystemTypeRewardInvited = 3,
}

public enum SaMailType
{
    SaMailTypeUnkown = 0,
    SaMailTypeHeartReq = 1,
    SaMailTypeHeartGive = 2,
    SaMailTypeSystem = 3,
}

/// <summary>
/// Two pairs share a value: MapShowNewLevelStart and NewMails are both 10, and CheckUpdate and
/// OverFriends are both 11. Members of a pair compare equal, a switch cannot list both as cases,
/// and ToString may return either name. Declaration order is not value order.
/// </summary>
public enum SaMsgType
{
    DailyBonus = 1,
    RetainBonus = 2,
    Notification = 3,
    MapLevelGetStars = 4,
    MapNewLevelAppear = 6,
    MapUseTools = 7,
    MapShowNewLevelStart = 10,
    MapTaskProgress = 100,
    MapShowNextTermlyTask = 102,
    MapTaskProgressAfterNewLevel = 101,
    MapTaskOpenNotification = 200,
    MapTaskOpenRemainingAppLaunchNotification = 8,
    AppLaunchNotification = 0,
    CheckUpdate = 11,
    NewMails = 10,
    OverFriends = 11,
    CommentPopStatus = 13,
}

public enum SaRankPeriod
{
    Day = 1,
    Week = 2,
    Month = 3,
}

public enum SaStaBannerTracker
{
    Banner = 0,
    HBanner = 1,
    SpreadBanner = 2,
}

public enum SaStaIapPageId
{
    None = 0,
    PromoteDialog = 1,
    Map = 2,
    Game = 3,
}

public enum SaStaMessengerSource
{
    Coin1Map = 1,
    Coin0Map = 2,
    Heart1 = 3,
}

public enum SaStaPayType
{
    R0 = 0,
    R1 = 1,
    R2 = 2,
    R3 = 3,
}

public enum ScoreEffectType
{
    normal = 0,
    bomb = 1,
    cambo = 2,
}

public enum SetLifeType
{
    Init = 0,
    Increase = 1,
    Launch = 2,
}

public enum SpawnType
{
    Leaf = 0,
    BlackBean = 1,
    Bomb = 2,
    Egg = 3,
    WhiteBean = 4,
    BombH = 5,
    BombV = 6,
    BasicCandy = 7,
    ColorCandy = 8,
    Bubble = 9,
    Strawberry = 10,
}

public enum TutorialStyle
{
    TutorialStyleOrder = 0,
    TutorialStyleClone = 1,
    TutorialStyleProp = 2,
    TutorialStyleGame = 3,
}

/// <summary>
/// Stars 1009 is declared before TaskLife 1008. Only the values matter.
/// </summary>
public enum UITaskItem
{
    Crown = 1000,
    Coins = 1001,
    WinningStreak = 1002,
    WinningStreakRace = 1003,
    WinningStreakFlight = 1004,
    Donuts = 1005,
    Bombs = 1006,
    Elements = 1007,
    Stars = 1009,
    TaskLife = 1008,
    WinningStreakMotorbike = 1010,
    ITEM_NONE = 0,
}

public enum WoodBoxColor
{
    Random = 0,
    Yellow = 1,
    Green = 2,
    Purple = 3,
    Red = 4,
    Blue = 5,
    Orange = 6,
}

public enum WoodBoxType
{
    Random = 0,
    Common = 1,
    BombH = 2,
    BombV = 3,
    BombArea = 4,
    BombPlane = 5,
    BombPlane2 = 6,
}

public enum ZhenziType
{
    Tangdou = 0,
    Jidan = 1,
    BaiDou = 2,
    WoodBox = 3,
    Nut = 4,
    ColorCandy = 5,
}

internal enum clickType
{
    Normal = 0,
    Claim = 1,
    OK = 2,
    Error = 3,
    Close = 4,
}

/// <summary>
/// BEGIN and END bracket the range 1000 to 1001. The level map messages start at 1002, so the two
/// ranges never overlap in one int key space.
/// </summary>
public enum eUICommonMessage
{
    BEGIN = 1000,
    END = 1001,
}

/// <summary>
/// Real messages lie strictly between BEGIN 1002 and END 1009, which gives six values, 1003 to
/// 1008.
/// </summary>
public enum eUILevelMapMessage
{
    BEGIN = 1002,
    CLICK_LEVEL = 1003,
    HIDE_LEVEL_GIFTBOX = 1004,
    SHOW_UI = 1005,
    CLOSE_UI = 1006,
    HIDE_SIDE_MENU = 1007,
    SHOW_SIDE_MENU = 1008,
    END = 1009,
}
