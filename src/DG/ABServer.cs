/*
 * Fetches the list of downloadable bundles from an update server. QueryVersions stores the
 * callback and starts a coroutine that posts the app id and major app version as JSON, then turns
 * the response's "bundles" array into ABVer entries. The callback gets either an error string with
 * a null array, or a null error with the parsed array.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using LitJson;

namespace DG
{
    public class ABServer : MonoBehaviour, IABQueryUpdates
    {
        public const string url = "http://updates.example:7777";
        public const string url_config_resource = "/config/resource";

        /// <summary>
        /// Cleared after it is invoked, so each query reports at most once; a second QueryVersions
        /// before the first finishes overwrites it, and whichever request ends first consumes it.
        /// </summary>
        public OnQueryUpdatesDone queryCallback;

        public void QueryVersions(OnQueryUpdatesDone callback)
        {
            queryCallback = callback;
            StartCoroutine(Query());
        }

        IEnumerator Query()
        {
            string url_ = string.Format("{0}{1}", url, url_config_resource);
            var appver = DDJni.GetAppVersion();
            JsonData post = new JsonData();
            post["package"] = DDJni.GetAppId();
            // Only the text before the first dot is sent, e.g. app version "2.4.1" gives "2".
            post["version"] = appver.Substring(0, appver.IndexOf('.'));


            using (UnityWebRequest request = Network.PostJsonRequest(url_, post.ToJson()))
            {
                yield return request.SendWebRequest();
                if (request.isNetworkError || request.isHttpError)
                {
                    if (queryCallback != null)
                    {
                        queryCallback(request.error, null);
                        queryCallback = null;
                    }
                }
                else
                {
                    //Server Data...
                    string response = request.downloadHandler.text;
                    ABVer[] servers = null;
                    // Bodies of two characters or fewer, such as "{}", leave servers null instead
                    // of raising an error.
                    if (response != null && response.Length > 2)
                    {
                        JsonData jdata = JsonMapper.ToObject(response);
                        if (jdata.ContainsKey("bundles"))
                        {
                            JsonData jbundles = jdata["bundles"];
                            if (jbundles.IsArray)
                            {
                                servers = new ABVer[jbundles.Count];
                                for (int i = 0; i < servers.Length; i++)
                                {
                                    JsonData jbundle = jbundles[i];
                                    var name = JsonHelper.GetString(jbundle, "name", null);
                                    var bundleUrl = JsonHelper.GetString(jbundle, "url", null);
                                    uint rid = (uint)JsonHelper.GetInt(jbundle, "rid", 0);

                                    // Missing fields fall back to a null name, a null url and rid
                                    // 0.
                                    servers[i].SetData(name, rid, bundleUrl);
                                }
                            }
                        }
                    }
                    if (queryCallback != null)
                    {
                        // Success is reported with a null error even when servers is still null
                        // because no "bundles" array was found.
                        queryCallback(null, servers);
                        queryCallback = null;
                    }
                }
            }
        }
    }
}
