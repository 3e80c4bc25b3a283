/*
 * Keeps a player's account state on top of SaAccount (user id, level progress, reward flags,
 * friend request and gift lists, promotion codes) and persists it as JSON in PlayerPrefs under the
 * key given to the constructor. ReadOnLocal loads that JSON through SetJsonData and creates a
 * device-based user id when none was stored. Most mutators then call SaveOnLocal, which serializes
 * through the local form of ToJsonData. Several values expire: getters and the loader check each
 * timestamp with Utils.IsPastDays and reset the matching list, counter or flag. Login, sharing and
 * graph calls forward to DGFacebook.
 */
using System;
using DG;
using LitJson;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class SaAccountFB : SaAccount, SaIPlatformAcc
{
	/// <summary>
	/// PlayerPrefs key under which ReadOnLocal and SaveOnLocal keep the local JSON.
	/// </summary>
	private string dataKey;

	private string userId;

	//Gift
	private int last_buy_gift_off;
	private int last_buy_gift_price;

	private bool loginRewards;
	private bool shareRewards;

	/// <summary>
	/// Timestamps from Utils.ConvertToLocalTimestamp, each marking when its list, counter or flag
	/// was last set; Utils.IsPastDays on them decides expiry.
	/// </summary>
	private double reqstamp;
	private double givestamp;
	private double sharestamp;
	private double acceptstamp;

	/// <summary>
	/// User ids collected by AddReqs and AddGives; set to null when their stamp has passed.
	/// </summary>
	private string[] reqs;
	private string[] gives;
	private int accepts;

	public string[] promotions;

	//local data for saving game level
	public JsonData levels= new JsonData();

	/// <summary>
	/// Level numbers flagged dirty. Only true entries are written out and loading only adds true
	/// entries, so a flag set false disappears after a save and reload.
	/// </summary>
	private IDictionary<int, bool> dirty= new Dictionary<int, bool>();


	public SaAccountFB (string key)
	{
		dataKey= key;
		levels.SetJsonType(JsonType.Object);
	}

	public string UserId {
		get {
			return userId;
		}
	}

	public bool Dirty {
		get;
		set;
	}

	public bool IsLevelsDirty {
		get {
			// Keys of levels are level numbers stored as strings; int.Parse throws if a key is not
			// numeric.
			foreach (KeyValuePair<string, JsonData> entry in levels) {
				if (IsLevelDirty(int.Parse(entry.Key))) {
					return true;
				}
			}
			
			return false;
		}
	}

	public bool IsLevelDirty (int level)
	{
		if (dirty.ContainsKey(level)) {
			return dirty[level];
		}
		return false;
	}

	public void SetLevelIsDirty (int level, bool value)
	{
		dirty[level]= value;
	}

	public int MaxLevel {
		get {
			// Each entry in levels is one level: with 3 entries this gives 4, and an empty object
			// gives 1.
			return levels.Count + 1;
		}
	}

	public int TotalStars {
		get {
			int total= 0;

			foreach (KeyValuePair<string, JsonData> entry in levels) {
				// Sums the star field of every level entry.
				total += JsonHelper.GetInt(entry.Value, "star");
			}

			return total;
		}
	}

	//bools
	public bool IsLoginRewards {
		get { return loginRewards; }
		set {
			// Dirty is raised only on an actual change, so assigning the same value again leaves
			// Dirty as it was.
			if (value != loginRewards) {
				loginRewards= value;

				Dirty= true;
			}
		}
	}

	public bool ShareRewards {
		get {
			// Reading can reset the flag: once the stamp has passed, the flag drops to false and
			// the stamp restarts from now.
			if (shareRewards && Utils.IsPastDays(sharestamp)) {
				Dirty= true;
				shareRewards= false;
				sharestamp= Utils.ConvertToLocalTimestamp(DateTime.Now);
			}
			return shareRewards;
		}
		set {
			if (value != shareRewards) {
				Dirty= true;
				shareRewards= value;

				// Only setting true starts a new stamp; clearing keeps the old one.
				if (shareRewards) {
					sharestamp= Utils.ConvertToLocalTimestamp(DateTime.Now);
				}
			}
		}
	}

	//friends data
	public SaAccount[] FriendsReq {
		get {
			// An expired list is cleared and saved before use, so stale ids are not passed to
			// Excludes.
			if (reqs != null && Utils.IsPastDays(reqstamp)) {
				reqs= null;
				SaveOnLocal();
			}

			if (reqs != null && reqs.Length > 0) {
				return Excludes(reqs);
			}
			// With no pending ids the full friends list is returned.
			return friends;
		}
	}

	public SaAccount[] FriendsGive {
		get {
			if (gives != null && Utils.IsPastDays(givestamp)) {
				gives= null;
				SaveOnLocal();
			}
			if (gives != null && gives.Length > 0) {
				return Excludes(gives);
			}
			return friends;
		}
	}

	public int Accepts {
		get {
			// The counter resets once its stamp has passed; AddAccepts renews the stamp on every
			// add.
			if (Utils.IsPastDays(acceptstamp)) {
				accepts= 0;
				SaveOnLocal();
			}
			return accepts;
		}
	}

	public void AddAccepts (int value= 1)
	{
		accepts += value;
		acceptstamp= Utils.ConvertToLocalTimestamp(DateTime.Now);
		SaveOnLocal();
	}

	//for test only
	public void TestClearCache ()
	{
		reqs= null;
		gives= null;
		accepts= 0;

		reqstamp= 0;
		givestamp= 0;
		acceptstamp= 0;

	}

	public void SetLastBuyGift (int off, int price)
	{
		// Dirty is raised only when either value differs from the stored one.
		if (last_buy_gift_off != off || last_buy_gift_price != price) {
			last_buy_gift_off= off;
			last_buy_gift_price= price;

			Dirty= true;
		}
	}

	public bool ContainPromotionCode (string code)
	{
		return Utils.ArrayContains<string>(promotions, code);
	}

	public void AddPromotionCode (string code)
	{
		// Duplicates are ignored, and saving happens only when a code is appended.
		if (!ContainPromotionCode(code)) {
			Utils.ArrayAdd(ref promotions, code);

			SaveOnLocal();
		}
	}

	public void AddReqs (string[] uids)
	{
		// The stamp is renewed for the whole list, so older ids expire together with the newly
		// merged ones.
		reqstamp= Utils.ConvertToLocalTimestamp(DateTime.Now);
		if (reqs != null) {
			reqs= Utils.MergeArray(reqs, reqs.Length, uids, uids.Length);
		} else {
			reqs= uids;
		}

		SaveOnLocal();
	}

	public void AddGives (string[] uids)
	{
		givestamp= Utils.ConvertToLocalTimestamp(DateTime.Now);
		if (gives != null) {
			gives= Utils.MergeArray(gives, gives.Length, uids, uids.Length);
		} else {
			gives= uids;
		}

		SaveOnLocal();
	}
	//SaAccount
	public new JsonData ToJsonData (bool extra = false, bool local = false)
	{
		// Hides the base method with new, so calls made through an SaAccount reference reach the
		// base version and skip these fields.
		JsonData ret= base.ToJsonData(extra, local);
		ret["uid"]= userId;
		// Gift fields are written only when both are positive.
		if (last_buy_gift_off > 0 && last_buy_gift_price > 0) {
			ret["last_buy_gift_off"]= last_buy_gift_off;
			ret["last_buy_gift_price"]= last_buy_gift_price;
		}

		return ToJsonData(ret, local);
	}

	protected JsonData ToJsonData (JsonData data, bool local)
	{
		//save
		if (!local) {
			// Non-local form: adds lowercased country and language codes and returns before any
			// local-only field.
			data["country"]= DDJni.GetCountryCode().ToLower();
			data["lang"]= DDJni.GetLanguageCode().ToLower();
			return data;
		}

		data["loginRewards"]= loginRewards;
		data["reqstamp"]= reqstamp;
		data["givestamp"]= givestamp;
		data["acceptstamp"]= acceptstamp;

		data["levels"]= levels;
		data["accepts"]= accepts;
		// Lists are written only when non-empty, so a null or empty array leaves the key absent.
		if (reqs != null && reqs.Length > 0) {
			JsonData r= new JsonData();
			for (int i= 0; i < reqs.Length; i++) {
				r.Add(reqs[i]);
			}
			data["reqs"]= r;
		}
		if (gives != null && gives.Length > 0) {
			JsonData g= new JsonData();
			for (int i= 0; i < gives.Length; i++) {
				g.Add(gives[i]);
			}
			data["gives"]= g;
		}
		if (promotions != null && promotions.Length > 0) {
			JsonData d= new JsonData();
			for (int i= 0; i < promotions.Length; i++) {
				d.Add(promotions[i]);
			}
			data["promotions"]= d;
		}

		//dirty
		if (dirty.Keys.Count > 0) {
			// The key is written only when at least one level is flagged true.
			JsonData d= null;
			foreach (KeyValuePair<int, bool> kv in dirty) {
				if (kv.Value) {
					if (d == null) {d= new JsonData();}
					d.Add(kv.Key);
				}
			}
			if (d != null) {
				data["dirty"]= d;
			}
		}
		return data;
	}


	public new void SetJsonData (JsonData data)
	{
		// Base fields load first; each field here is overwritten only when its key is present, so
		// missing keys keep current values.
		base.SetJsonData(data);

		if (JsonHelper.ContainsKey(data, "uid")) {
			userId= JsonHelper.GetString(data, "uid", null);
		}

		if (JsonHelper.ContainsKey(data, "last_buy_gift_off")) {
			last_buy_gift_off= JsonHelper.GetInt(data, "last_buy_gift_off");
		}
		if (JsonHelper.ContainsKey(data, "last_buy_gift_price")) {
			last_buy_gift_price= JsonHelper.GetInt(data, "last_buy_gift_price");
		}

		if (JsonHelper.ContainsKey(data, "loginRewards")) {
			loginRewards= JsonHelper.GetBool(data, "loginRewards");
		}

		if (JsonHelper.ContainsKey(data, "reqstamp")) {
			reqstamp= JsonHelper.GetDouble(data, "reqstamp");
		}
		if (JsonHelper.ContainsKey(data, "givestamp")) {
			givestamp= JsonHelper.GetDouble(data, "givestamp");
		}
		if (JsonHelper.ContainsKey(data, "acceptstamp")) {
			acceptstamp= JsonHelper.GetDouble(data, "acceptstamp");
		}

		if (JsonHelper.ContainsKey(data, "sharestamp")) {
			sharestamp= JsonHelper.GetDouble(data, "sharestamp");
			// An expired share stamp forces the flag false whatever value was stored.
			if (Utils.IsPastDays(sharestamp)) {
				shareRewards= false;
			} else if (JsonHelper.ContainsKey(data, "shareRewards")) {
				shareRewards= JsonHelper.GetBool(data, "shareRewards");
			}
		}
		if (JsonHelper.ContainsKey(data, "levels")) {
			levels= data["levels"];
		}

		//dirty
		if (JsonHelper.ContainsKey(data, "dirty")) {
			JsonData d= data["dirty"];
			if (d.IsArray && d.Count > 0) {
				for (int i= 0; i < d.Count; i++) {
					// Entries are cast straight to int, and loaded flags are merged into existing
					// ones, never cleared.
					dirty[(int)d[i]]= true;
				}
			}
		}

		// These expiry checks use the stamps read above, so they must stay after those reads.
		if (Utils.IsPastDays(acceptstamp)) {
			accepts= 0;
		} else if (JsonHelper.ContainsKey(data, "accepts")) {
			accepts= JsonHelper.GetInt(data, "accepts");
		}

		if (Utils.IsPastDays(reqstamp)) {
			reqs= null;
		} else if (JsonHelper.ContainsKey(data, "reqs")) {
			JsonData d= data["reqs"];
			// A missing or empty stored array leaves the current list unchanged.
			if (d.IsArray && d.Count > 0) {
				reqs= new string[d.Count];
				for (int i= 0; i < d.Count; i++) {
					reqs[i]= (string)d[i];
				}
			}
		}

		if (Utils.IsPastDays(givestamp)) {
			gives= null;
		} else if (JsonHelper.ContainsKey(data, "gives")) {
			JsonData d= data["gives"];
			if (d.IsArray && d.Count > 0) {
				gives= new string[d.Count];
				for (int i= 0; i < d.Count; i++) {
					gives[i]= (string)d[i];
				}
			}
		}

		if (JsonHelper.ContainsKey(data,"promotions")) {
			JsonData d= data["promotions"];
			if (d.IsArray && d.Count > 0) {
				promotions= new string[d.Count];
				for (int i= 0; i < d.Count; i++) {
					promotions[i]= (string)d[i];
				}
			}
		}
	}

	public void ReadOnLocal ()
	{
		// Reads the JSON written by SaveOnLocal; anything that is not a JSON object is ignored.
		string js= PlayerPrefs.GetString(dataKey);
		if (js != null && js.Length > 0) {
			JsonData data= JsonMapper.ToObject(js);
			if (data != null && data.IsObject) {
				SetJsonData(data);
			}
		}
		// Without a stored uid, a new id is built as device id, a colon, then the Unix timestamp.
		// A random avatar is picked and both are saved at once so later reads keep them.
		if (userId == null || userId.Length == 0) {
			double ts= Utils.ConvertToUnixTimestamp(DateTime.Now);
			userId= string.Format("{0}:{1}", DDJni.GetDeviceId(), ts.ToString());

			//also setup avatar
			picture= AvatarRes.Current.RandomAvatar();

			SaveOnLocal();
		}
	}

	public void SaveOnLocal ()
	{
		// Always saves the local form, so timestamps, lists and dirty levels survive restarts;
		// SaAppMgr.SavePrefs then writes the preferences.
		JsonData data= ToJsonData(true, true);
		PlayerPrefs.SetString(dataKey, data.ToJson());
		SaAppMgr.SavePrefs();
	}

	public string[] Promotions {
		get {
			return promotions;
		}
	}
	
	#region SaIPlatformAcc implementation

	public bool IsLogin ()
	{
		return DGFacebook.IsLogin();
	}

	public string GetToken () 
	{
		return DGFacebook.GetToken();
	}

	public string GetPromotionCodes () 
	{
		return DGFacebook.GetPromotionCodes();
	}

	public void Login ()
	{
		// Permissions are sent as a JSON array string.
		JsonData permisions= new JsonData();
		permisions.Add("public_profile");
		permisions.Add("email");
		permisions.Add("user_friends");
		DGFacebook.Login(permisions.ToJson());
	}

	public void Logout ()
	{
		// Base logout runs before the DGFacebook logout.
		base.Logout();
		
		DGFacebook.Logout();
	}

	public void GetMe (int picWidth, int picHeight)
	{
		JsonData fields= new JsonData();
		// With 100 and 100 this yields the fields value id,name,picture.width(100).height(100)
		// inside a JSON object.
		fields["fields"]= string.Format("id,name,picture.width({0}).height({1})", picWidth, picHeight);
		GraphRequest("me", fields.ToJson());
	}

	public void FetchFriends (int picWidth, int picHeight)
	{
		JsonData fields= new JsonData();
		fields["fields"]= string.Format("id,name,picture.width({0}).height({1})", picWidth, picHeight);
		DGFacebook.FetchFriends(0, fields.ToJson());
	}

	public void SendRequest (string title, string message, string recipients, SaGameRequestFilter filter)
	{
		// The filter enum is passed to DGFacebook as its int value.
		DGFacebook.SendRequest(title, message, recipients, (int)filter);
	}

	public void Invite (string appLink, string imageURL) 
	{

	}

	public void Share (string title, string content, string image, string link)
	{
		DGFacebook.Share(title, content, image, link);
	}

	public void Share2Messenger (string pageId, string title, string content, string image, string link, string button)
	{
		DGFacebook.Share2Messenger(pageId, title, content, image, link, button);
	}

	public void GraphRequest (string path, string param)
	{
		DGFacebook.GraphRequest(path, param);
	}

	#endregion
}
