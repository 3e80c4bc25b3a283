/*
 * Add queues each bundle that is not already waiting or running, and Next starts downloads from
 * the front of the queue while a slot is free. Each download writes a ".part" file beside its
 * target. It copies that file over the target only on success, then deletes it, reports the result
 * and calls Next to fill the freed slot. Cancel also relies on running: it removes the entry
 * before Abort, so the finishing coroutine finds the entry gone and reports None.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

namespace DG
{
    /// <summary>
    /// Downloads newer bundles for ABUpdater (on the same "Global" object) with UnityWebRequest: each ABVer's url is
    /// written to ABMgr.DownloadPath(bundle), at most Concurrent at a time. Delegate hears Begin, then Done or Failure;
    /// a cancelled download reports None.
    /// </summary>
    public class ABDownloader : MonoBehaviour, IABDownloader
    {
        public int Timeout { get; set; }
        public int Concurrent { get; set; }
        public OnDownloadStatus Delegate { get; set; }

        List<ABVer> waiting = new List<ABVer>();
        Dictionary<string, UnityWebRequest> running = new Dictionary<string, UnityWebRequest>();

        public bool Contains(string bundle)
        {
            return running.ContainsKey(bundle) || waiting.Exists(v => v.bundle == bundle);
        }

        public void Add(ABVer ver)
        {
            if (!Contains(ver.bundle))
            {
                waiting.Add(ver);
            }
            Next();
        }

        public void Add(ABVer[] vers)
        {
            for (int i = 0; i < vers.Length; i++)
            {
                Add(vers[i]);
            }
        }

        public void Cancel(string bundle)
        {
            waiting.RemoveAll(v => v.bundle == bundle);
            UnityWebRequest request;
            if (running.TryGetValue(bundle, out request))
            {
                running.Remove(bundle);
                request.Abort();
            }
        }

        public void CancelAll()
        {
            waiting.Clear();
            // Keys are copied because Cancel removes entries from running during the loop.
            foreach (string bundle in new List<string>(running.Keys))
            {
                Cancel(bundle);
            }
        }

        void Next()
        {
            // Max keeps a zero or negative Concurrent from stalling the queue; with Concurrent 0,
            // downloads run one at a time. StartCoroutine runs Download up to its first yield,
            // which adds the entry to running, so the count is current on the next check. For
            // example, with Concurrent 2, a third Add stays waiting.
            while (waiting.Count > 0 && running.Count < Mathf.Max(1, Concurrent))
            {
                ABVer ver = waiting[0];
                waiting.RemoveAt(0);
                StartCoroutine(Download(ver));
            }
        }

        IEnumerator Download(ABVer ver)
        {
            string path = ABMgr.DownloadPath(ver.bundle);
            string part = path + ".part";
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            DownloadStatus status;
            using (UnityWebRequest request = new UnityWebRequest(ver.url, UnityWebRequest.kHttpVerbGET, new DownloadHandlerFile(part), null))
            {
                request.timeout = Timeout;
                // Registered before sending, so that Contains rejects duplicates and Cancel can
                // find and abort the request.
                running[ver.bundle] = request;
                Report(ref ver, DownloadStatus.Begin);
                yield return request.SendWebRequest();

                // Remove returns false only when Cancel has already taken the entry out.
                if (!running.Remove(ver.bundle))
                {
                    status = DownloadStatus.None;
                }
                else if (request.isNetworkError || request.isHttpError)
                {
                    status = DownloadStatus.Failure;
                }
                else
                {
                    File.Copy(part, path, true);
                    status = DownloadStatus.Done;
                }
            }
            // Runs after the using block has disposed the request and its file handler, and on
            // every outcome, so no partial file is left.
            File.Delete(part);
            Report(ref ver, status);
            // The delegate hears this result before the next queued download reports Begin.
            Next();
        }

        void Report(ref ABVer ver, DownloadStatus status)
        {
            if (Delegate != null)
            {
                Delegate(ref ver, status);
            }
        }
    }
}
