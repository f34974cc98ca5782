// Stand-in for I2 Localization's LocalizationManager: English only, terms read from the TextAsset
// "I2Languages", one a line: "Term/Path<TAB>text", with "\n" written as backslash-n.
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        static Dictionary<string, string> _terms;

        public static string CurrentLanguageCode { get { return "en"; } }

        // The text of a term, or null when the term is unknown.
        public static string GetTranslation(string Term)
        {
            if (_terms == null)
            {
                _terms = new Dictionary<string, string>();
                var asset = Resources.Load<TextAsset>("I2Languages");
                if (asset != null)
                    foreach (var line in asset.text.Split('\n'))
                    {
                        int tab = line.IndexOf('\t');
                        if (tab > 0)
                            _terms[line.Substring(0, tab)] = line.Substring(tab + 1).TrimEnd('\r').Replace("\\n", "\n");
                    }
            }
            string text;
            return _terms.TryGetValue(Term, out text) ? text : null;
        }
    }
}
