/*
 * Drives bundle updates on startup: it asks a sibling IABQueryUpdates component for server
 * versions, keeps the bundles whose server version is higher than the locally stored one, and
 * hands them to a sibling IABDownloader. Download status callbacks are counted until every bundle
 * has reported; with no failures the merged version table is persisted through ABVers, otherwise
 * the whole batch is retried after a delay. One retry counter is shared by query and download
 * retries.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DG
{
    public class ABUpdater : MonoBehaviour
    {
        /// <summary>
        /// Extra attempts after the first; with 3, a failing query or batch runs at most four times
        /// before giving up.
        /// </summary>
        public int retryMax = 3;
        public int retryInter = 10;
        public int networkTimeout;

        IABMgrVers hVers;
        IABQueryUpdates hQuery;
        IABDownloader hDownloader;
        /// <summary>
        /// Reset to 0 once a query succeeds and when download retries are exhausted, so download
        /// retries don't inherit failed query attempts.
        /// </summary>
        int retrys = 0;

        // StateMachine
        int success = 0;
        int failures = 0;

        ABVer[] downloads;
        Coroutine retryCo;

        void Awake()
        {
            hVers = ABVers.Instance;
            hQuery = GetComponent<IABQueryUpdates>();
            hDownloader = GetComponent<IABDownloader>();
            QueryUpdate();
        }

        void QueryUpdate()
        {
            if (hQuery != null)
            {
                hQuery.QueryVersions(OnQueryUpdatesDone);
            }
        }

        IEnumerator OnRetryQuery()
        {
            yield return new WaitForSeconds(retryInter);
            QueryUpdate();
        }

        void OnQueryUpdatesDone(string err, ABVer[] servers)
        {
            if (err != null)
            {
                retrys++;
                // After retryMax failed queries nothing re-queries until the component is created
                // again.
                if (retrys <= retryMax)
                {
                    StartCoroutine(OnRetryQuery());
                }
                return;
            }

            downloads = CalsUpdates(servers);
            // Nothing newer on the server means no download starts.
            if (downloads == null || downloads.Length == 0)
            {
                return;
            }
            retrys = 0;
            StartUpdate();
        }

        ABVer[] CalsUpdates(ABVer[] servers)
        {
            if (servers == null || servers.Length == 0)
            {
                return null;
            }
            List<ABVer> ldown = new List<ABVer>();
            for (int i = 0; i < servers.Length; i++)
            {
                // Bundles absent from the local table are compared against a fresh ABVer built by
                // GetVersion.
                if (hVers.GetVersion(servers[i].bundle).version < servers[i].version)
                {
                    ldown.Add(servers[i]);
                }
            }
            if (ldown.Count > 0)
            {
                return ldown.ToArray();
            }
            return null;
        }

        void StartUpdate()
        {
            // Counters reset before each batch, because a retry re-adds every entry of downloads,
            // not just the failed ones.
            success = 0;
            failures = 0;
            hDownloader.Concurrent = 3;
            hDownloader.Timeout = networkTimeout;
            hDownloader.Delegate = OnDownloadStatus;
            hDownloader.Add(downloads);
        }

        void OnDownloadStatus(ref ABVer ver, DownloadStatus status)
        {
            if (status == DownloadStatus.Done)
            {
                success++;
            }
            else if (status == DownloadStatus.Failure)
            {
                failures++;
            }

            // None carries no outcome, so it neither counts toward completion nor triggers a
            // retry.
            if (status == DownloadStatus.None)
            {
                return;
            }

            // E.g. 3 downloads reporting Done, Done, Failure give 2 + 1 = 3, so the batch is
            // finished and, with one failure, retried.
            if (success + failures >= downloads.Length)
            {
                if (failures == 0)
                {
                    OnUpdateDone();
                }
                else
                {
                    retrys++;
                    if (retrys <= retryMax)
                    {
                        StartRetry();
                    }
                    else
                    {
                        StopRetry();
                    }
                }
            }
        }

        void OnUpdateDone()
        {
            var v = hVers as ABVers;
            var vers = v.CopyVersions();
            for (int i = 0; i < downloads.Length; i++)
            {
                var idx = v.Index(downloads[i].bundle);
                // Only bundles already in the local table are replaced; a server bundle with no
                // local index is not written.
                if (idx != -1)
                {
                    vers[idx] = downloads[i];
                }
            }
            // SaveVersions writes PlayerPrefs only; the in-memory table of ABVers keeps its old
            // entries.
            hVers.SaveVersions(vers);
        }

        void StartRetry()
        {
            // The null check keeps a second retry timer from starting while one is pending.
            if (retryCo == null)
            {
                retryCo = StartCoroutine(OnRetry());
            }
        }

        IEnumerator OnRetry()
        {
            yield return new WaitForSeconds(retryInter);
            retryCo = null;
            StartUpdate();
        }

        void StopRetry()
        {
            retrys = 0;
            if (retryCo != null)
            {
                StopCoroutine(retryCo);
                retryCo = null;
            }
        }
    }
}
