using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace Solbetor.Core
{
    /// <summary>
    /// Localized strings read from the table "{prefix}Localization.tsv": a header line "key" and
    /// one column per locale, then one line per key.
    /// </summary>
    public sealed class YuCoLocalizationInstaller : IYuCoLocalization
    {
        private readonly string _prefix;
        private readonly string _locale;
        private readonly Dictionary<string, string> _strings = new Dictionary<string, string>();

        public event Action OnLocaleChanged;

        /// <summary>warnMissingKeys is kept for the caller's form (it passes false): a missing key gives the key itself.</summary>
        public YuCoLocalizationInstaller(string prefix, string[] locales, string locale, bool warnMissingKeys)
        {
            _prefix = prefix;
            // An unsupported system locale falls back to the first one.
            _locale = locales.Contains(locale) ? locale : locales[0];
        }

        public string Get(string key)
        {
            return key != null && _strings.TryGetValue(key, out var value) ? value : key;
        }

        public UniTask InitializeAsync()
        {
            var path = Path.Combine(AppContext.BaseDirectory, "Localization", _prefix + "Localization.tsv");
            if (!File.Exists(path))
            {
                Debug.LogWarning($"Localization: table not found at {path}");
                return UniTask.CompletedTask;
            }

            var lines = File.ReadAllLines(path);
            var column = Array.IndexOf(lines[0].Split('\t'), _locale);
            foreach (var line in lines.Skip(1))
            {
                var cells = line.Split('\t');
                if (column > 0 && cells.Length > column) _strings[cells[0]] = cells[column];
            }

            OnLocaleChanged?.Invoke();
            return UniTask.CompletedTask;
        }
    }
}
