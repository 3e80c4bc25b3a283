/*
 * Keeps an offset between the device clock and a fetched UTC time, so ServerTime reads as device
 * time plus that offset. Awake picks a list of outside time sources by country code, taken from
 * config or from a built-in fallback. Start and each resume begin a fetch cycle that walks those
 * sources and then the game server, one slot per attempt. Each failure raises retryTimes and
 * schedules the next attempt through a coroutine, until a valid time arrives or retryMax is
 * passed. eventServerTime reports every attempt.
 */
using System;
using DG;
using LitJson;
using UnityEngine;
using System.Collections;
using Network = DG.Network;
using TimeApi = DG.Network.TimeApi;
using DataType = DG.Network.DataType;

public class SaTime : MonoBehaviour {
	public delegate void OnServerTime(bool succeed, double time);
	
	//-- events
	public event OnServerTime eventServerTime;
	
	public bool IsTimeValid {
		get { return bTimeValid; }
	}
	
	private const int timeout = 0; //second
	/// <summary>
	/// With a fresh count the cycle makes at most seven calls: attempts at retryTimes 0 through 6,
	/// stopping once it reaches 7.
	/// </summary>
	private const int retryMax = 6;
	private const float dtRetry = 0f; //seconds
	/// <summary>
	/// Wait in seconds before a game-server slot once retryTimes has wrapped past the slot count.
	/// For example, with 2 sources there are 3 slots, and retryTimes 5 gives index 2, the server,
	/// so it waits 3 seconds.
	/// </summary>
	private const int dtRetryList = 3; //dt
	
	public static SaTime Current
	{
		get { return sCurrent; }
	}

	public double ServerTime {
		get {
			// Before any valid fetch the offset is 0, so this is plain device time.
			double utc = Utils.ConvertToUnixTimestamp(DateTime.Now);
			return utc + timeOffset;
		}
		set {
			// Values at or below this threshold are ignored, leaving the offset and the validity
			// flag unchanged.
			if(value > 1530000666)
			{
				bTimeValid = true;
				// Example: a fetched time of 1600000100 against a device time of 1600000000 gives
				// an offset of 100, which later reads add back.
				timeOffset = value - Utils.ConvertToUnixTimestamp(DateTime.Now);
			}
		}
	}
	
	//-- time
	private double lastRestart = 0;
	private double timeOffset = 0;
	private bool bTimeValid = false;

	//-- time console
	private int retryTimes = 0;
	private float retryWaitingSecs = 0f;
	private Coroutine retryCo = null;
	
	//-- time api
	private TimeApi[] timeApi = null;
	
	//-- base methods
	void Awake()
	{
		sCurrent = this;
		// A missing or empty config list falls back to the built-in list for that region.
		if(DDJni.GetCountryCode().Equals("CN", StringComparison.OrdinalIgnoreCase)) {
			timeApi = SaGameConfig.GetTimeServersCN();
			if(timeApi == null || timeApi.Length == 0) {
				timeApi = new TimeApi[3];
				timeApi[0] = new TimeApi("http://api.m.taobao.com/rest/api3.do?api=mtop.common.getTimestamp", DataType.Json, "data/t");
				timeApi[1] = new TimeApi("http://cgi.im.qq.com/cgi-bin/cgi_svrtime", DataType.PlainText, null, new TimeSpan(8, 0, 0));
				timeApi[2] = new TimeApi("http://api.map.baidu.com/timezone/v1?&timestamp=", DataType.Unknown, null);
			}
		} else {
			timeApi = SaGameConfig.GetTimeServersGlobal();
			if(timeApi == null || timeApi.Length == 0) {
				timeApi = new TimeApi[4];
				timeApi[0] = new TimeApi("https://www.googleapis.com/urlshortener/v1/url?shortUrl=&key=", DataType.Unknown, null);
				timeApi[1] = new TimeApi("http://worldclockapi.com/api/json/utc/now", DataType.Unknown, null);
				timeApi[2] = new TimeApi("http://api.m.taobao.com/rest/api3.do?api=mtop.common.getTimestamp", DataType.Json, "data/t");
				timeApi[3] = new TimeApi("http://cgi.im.qq.com/cgi-bin/cgi_svrtime", DataType.PlainText, null, new TimeSpan(8, 0, 0));
			}
		}
	}
	
	void Start() {
		OnRestart();
	}
	
	void OnDestroy() {
		sCurrent = null;
		// Clearing the event drops every subscriber along with the static reference.
		eventServerTime = null;
	}
	
	void OnApplicationPause(bool pauseStatus)
	{
		// Only a resume, where pauseStatus is false, starts a new fetch, and OnRestart throttles
		// it.
		if(!pauseStatus)
		{
			OnRestart();
		}
	}
	
	//-- methods
	void OnRestart()
	{
		double now = Utils.ConvertToUnixTimestamp(DateTime.Now);
		// Calls within two seconds of the last accepted restart are ignored, such as Start
		// followed at once by a resume.
		if(lastRestart > 0 && now - lastRestart < 2)
			return;
		lastRestart = now;

		// Resets the count and cancels any pending retry, so the new cycle starts from the first
		// source.
		StopRetry();

		GetUtc();
	}

	protected void GetUtc()
	{
		// One slot past the sources stands for the game server. With 3 sources, retryTimes 0 to 2
		// pick sources, 3 picks the server, and 4 wraps back to source 0.
		int index = retryTimes % (timeApi.Length + 1);
		if(index < timeApi.Length)
			Get3rdTime(timeApi[index]);
		else
			GetServerTime();
	}
	//-- get utc
	protected void Get3rdTime(TimeApi api) {
		// IsTimeValid reads false until a good result arrives.
		bTimeValid = false;
		// OnNetworkTime removes this handler, so each request holds one subscription.
		Network.Current.eventSyncTime += OnNetworkTime;
		Network.Current.SyncTime(api, null, timeout);
	}
	
	protected void OnNetworkTime(double utc) {
		Network.Current.eventSyncTime -= OnNetworkTime;
		OnServerTimeResult(utc);
	}
	
	protected void GetServerTime() {
		bTimeValid = false;
		SaIServer.Current.eventGetTime += OnGetTime;
		SaIServer.Current.GetTime();
	}
	
	protected void OnGetTime(JsonData result, string error, JsonData postData)
	{
		SaIServer.Current.eventGetTime -= OnGetTime;
		// An error or an empty reply leaves the time at 0, which OnServerTimeResult counts as a
		// failure.
		double time = 0;
		if(result != null && error == null) {
			time = JsonHelper.GetDouble(result, "time");
		}
		OnServerTimeResult(time);
	}

	protected void OnServerTimeResult(double time)
	{
		// A passing value sets bTimeValid through the ServerTime setter, and the check below reads
		// it.
		if(time > 1530000666)
			ServerTime = time;
		if(bTimeValid) {
			StopRetry();
		}
		else {
			++retryTimes;
			if(retryTimes <= retryMax)
				StartRetry();
			else
				StopRetry();
		}
		if(eventServerTime != null) {
			// Listeners hear about every attempt and get the raw value, which is 0 for a failed
			// server reply.
			eventServerTime(bTimeValid, time);
		}
	}

	protected void StartRetry() {
		// A pending coroutine is left alone, so only one retry waits at a time.
		if(retryCo == null) {
			int count = timeApi.Length+1;
			// Before retryTimes reaches the slot count the wait is not recomputed and stays at the
			// 0 that StopRetry set.
			if(retryTimes >= count) {
				int index = retryTimes % count;
				if(index < timeApi.Length)
					retryWaitingSecs = 0f;
				else
					retryWaitingSecs = dtRetryList;
			}
			retryCo = StartCoroutine(OnRetry());
		}
	}

	protected IEnumerator OnRetry() {
		while(true) {	
			yield return new WaitForSeconds(retryWaitingSecs);
			// The handle is cleared before GetUtc so that a failure in the next attempt can start
			// a new retry instead of being blocked by this one.
			retryCo = null;
			if(bTimeValid) {
				StopRetry();
			}else {
				GetUtc();
			}
			// The body runs once, so each coroutine makes a single attempt.
			break;
		}
	}

	protected void StopRetry() {
		// Resetting the count also makes the next cycle start at the first source.
		retryTimes = 0;
		retryWaitingSecs = 0f;
		if(retryCo != null) {
			StopCoroutine(retryCo);
			retryCo = null;
		}
	}

	private static SaTime sCurrent = null;
}
