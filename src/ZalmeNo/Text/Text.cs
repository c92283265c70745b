/*
 * Returns the text for a key in the language set in Settings.Model, formatted with the given
 * arguments, reading the JSON file only on first use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace ZalmeNo.Text
{
    // Texts by language from Resources/strings.json: {"en": {"key": "text {0}"}, "ru": {...}}.
    public static class Text
    {
        private static Dictionary<string, Dictionary<string, string>> _texts;

        public static string Get(string key, params object[] args)
        {
            _texts ??= JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(
                File.ReadAllText(System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", "strings.json")));
            // The language is lowercased, so "EN" finds "en"; when no language is set or the file
            // lacks it, the "en" table is used, and a file without "en" throws.
            string language = Settings.Model.GetString("Language")?.ToLowerInvariant() ?? "";
            if (!_texts.TryGetValue(language, out Dictionary<string, string> texts))
            {
                texts = _texts["en"];
            }

            // A key with no text returns the key itself, unformatted; "score {0}" with 5 gives
            // "score 5".
            return texts.TryGetValue(key, out string text) ? string.Format(text, args) : key;
        }
    }
}
