// Stand-in for I2 Localization (I2.Loc.ScriptLocalization): English terms read from Assets/Localization/en.json; a missing term shows as itself.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace I2.Loc
{
    public static class ScriptLocalization
    {
        static Dictionary<string, string> terms;

        public static string Get(string Term)
        {
            if (terms == null)
            {
                // Only English is loaded, unlike I2, which uses the current language.
                string path = Path.Combine(Application.dataPath, "Localization", "en.json");
                terms = File.Exists(path)
                    ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path))
                    : new Dictionary<string, string>();
            }
            string translation;
            return Term != null && terms.TryGetValue(Term, out translation) ? translation : Term;
        }
    }
}
