// Stand-in for the bundle update server that DG.ABServer names (its url's host): when the environment variable
// UNITY_UPDATE_SERVER names a folder on this machine, UnityWebRequest hands that host's requests to this in-process server;
// unset, they fail as offline. POST /config/resource answers {"bundles":[{"name","rid","url"}]} from the folder's version
// file versions.json ({"<bundle>": <version>, ...}), each url being GET /bundles/<bundle>, which serves the folder's file
// <bundle> (a bundle folder zipped).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace UnityEngine.Networking
{
    static class UpdateServer
    {
        public static bool Answer(Uri uri, string method, out long code, out byte[] body)
        {
            code = 404;
            body = new byte[0];
            string root = Environment.GetEnvironmentVariable("UNITY_UPDATE_SERVER");
            Uri server = new Uri(DG.ABServer.url);
            if (string.IsNullOrEmpty(root) || uri.Authority != server.Authority || uri.Scheme != server.Scheme) return false;

            string path = uri.AbsolutePath;
            if (path == DG.ABServer.url_config_resource && method == UnityWebRequest.kHttpVerbPOST)
            {
                var bundles = new List<object>();
                string file = Path.Combine(root, "versions.json");
                if (File.Exists(file))
                {
                    foreach (var v in JsonSerializer.Deserialize<Dictionary<string, uint>>(File.ReadAllText(file)))
                    {
                        bundles.Add(new Dictionary<string, object> { { "name", v.Key }, { "rid", v.Value },
                            { "url", DG.ABServer.url + "/bundles/" + v.Key } });
                    }
                }
                code = 200;
                body = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(new { bundles }));
            }
            else if (path.StartsWith("/bundles/") && method == UnityWebRequest.kHttpVerbGET)
            {
                string file = Path.Combine(root, Path.GetFileName(path));
                if (File.Exists(file))
                {
                    code = 200;
                    body = File.ReadAllBytes(file);
                }
            }
            return true;
        }
    }
}
