/*
 * Small contracts for counting, cache reset and singleton setup, plus an event delegate keyed by
 * int. It also defines ID enums whose START and END members bracket the real values.
 */
namespace Ixberex
{
    public interface CountObserverAble
    {
        int currentCount { get; }
    }

    public interface ICacheAble
    {
        void OnCacheReset();
        bool cacheFlag { get; set; }
    }

    public interface ICacheType
    {
        void Recycle2Cache();
    }

    public interface ISingleton
    {
        void OnSingletonInit();
    }

    /// <summary>
    /// Because of params, callers can pass any number of extra arguments; when none are given,
    /// param is an empty array.
    /// </summary>
    public delegate void OnEvent(int key, params object[] param);

    /// <summary>
    /// START 0 and END 24 bracket the keys, which leaves 23 real values, 1 to 23.
    /// </summary>
    public enum eLocalTextKey
    {
        START = 0,
        DISCONNECTED = 1,
        SUCCEED = 2,
        FAILED = 3,
        NETWORK_CONNECTION_FALURE = 4,
        COMMON_PANEL_VIDEO_NOT_AVAILABLE = 5,
        COMMON_PANEL_PURCHASE_SUCCESS_NO_ADS = 6,
        COMMON_PANEL_DISCONNECTED_FROM_FB = 7,
        COMMON_PANEL_STATIC_TEXT1 = 8,
        COMMON_PANEL_REWARD_EXPIRED = 9,
        COMMON_NEW_REWARD_NOT_READY = 10,
        MAIL_BOX_ASK_ONE_LIFE = 11,
        MAIL_BOX_SEND_U_ONE_LIFE = 12,
        MAIL_BOX_SHARE = 13,
        MAIL_BOX_LOGIN = 14,
        MAIL_BOX_FB_CODE = 15,
        MAIL_BOX_REACHED_LIMIT = 16,
        CONTINUE_GAME_PANEL_LEFT_MOVE = 17,
        CONTINUE_GAME_PANEL_LEFT_MOVE_OTHER = 18,
        CONTINUE_GAME_PANEL_LEFT_MOVE_TOOL = 19,
        CONTINUE_GAME_PANEL_LEFT_MOVE_TOOL_OTHER = 20,
        MONTH_CARD_GET_AWARD_PANEL_REMAIN_TEXT = 21,
        MONTH_CARD_GET_AWARD_PANEL_REMAIN_DAYS_1 = 22,
        MONTH_CARD_GET_AWARD_PANEL_REMAIN_DAYS_2 = 23,
        END = 24,
    }

    /// <summary>
    /// Only SettingDialog 3 lies strictly between Start 2 and End 4.
    /// </summary>
    public enum eUIDialogID
    {
        Start = 2,
        SettingDialog = 3,
        End = 4,
    }

    /// <summary>
    /// Start 0 and End 1 leave no value between them.
    /// </summary>
    public enum eUIPanelID
    {
        Start = 0,
        End = 1,
    }
}
