/// <summary>
/// Delegate types used as callbacks across the game; most take no arguments and return void.
/// Delegates with the same shape are still distinct types. A method group converts to any of them,
/// but a Callback instance cannot be assigned to a Close variable without wrapping it. The few
/// delegates with parameters carry values such as mail arrays with a success flag, a server
/// timestamp, feedback text, or a Spine component.
/// </summary>
public delegate void BrVoidCallBack();
public delegate void ButtonOnClickCallBack();
public delegate void BuyIAPNewPlayerCallBack();
public delegate void Callback();
public delegate void CanCelFeedBackCallFun();
public delegate void Close();
public delegate void CloseCallBack();
public delegate void CloseGetCoinPanelCall();
public delegate void CountDownStartCallback();
public delegate void CrownFlyEndCallBack();
public delegate void CrwonsButtonCall();
public delegate void DelayFunc();
public delegate void EndGameCallback();
/// <summary>
/// FeedBackCallFun carries a star count and the text, while GetFeedBackContentCallFun carries only
/// the text.
/// </summary>
public delegate void FeedBackCallFun(int starNum, string feedContentStr);
public delegate void FlyAniOver();
public delegate void FlyEndCall();
public delegate void Func0();
public delegate void GetBoxover();
public delegate void GetFeedBackContentCallFun(string feedContentStr);
public delegate void GoldReserveCallBack();
public delegate void IsSkipCallBack();
public delegate void LuckyWheelPanelCall();
public delegate void OnDoTransfer();
public delegate void OnMail(SaMail[] mails, bool success);
/// <summary>
/// OnMailDeleted and OnMailSent have the same signature but are separate types, so an instance of
/// one cannot be stored in the other.
/// </summary>
public delegate void OnMailDeleted(LitJson.JsonData postData, bool success);
public delegate void OnMailSent(LitJson.JsonData postData, bool success);
public delegate void OnRewardData(SaReward[] rewards);
public delegate void OnRewardProp();
public delegate void OnRewardPropAdd(BrPropId id);
public delegate void OnRewardPropDeleted(BrPropId id);
public delegate void OnRewardResult(int rewardId, bool success);
public delegate void OnServerTime(bool succeed, double timestamp);
public delegate void PanelCloseCallBack();
public delegate void PetPrizesPanelCall();
public delegate void RestartCallback();
public delegate void ResultCall(bool success);
public delegate void ResumeCallback();
public delegate void SpineCompleteDelegate(UnityEngine.Component comp);
/// <summary>
/// This adds an event name to the single Component parameter that SpineCompleteDelegate takes.
/// </summary>
public delegate void SpineEventDelegate(UnityEngine.Component comp, string eventDataName);
public delegate void Succeed();
public delegate void SupremeBundleCloseCallback();
public delegate void SupremeBuyCompeleteCallback();
public delegate void ToolFlyEndCallBack();
public delegate void UpdateCompleteCallback();
public delegate void closeBack();
