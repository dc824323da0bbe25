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
        private readonly string[] _locales;
        private readonly string _locale;
        private readonly bool _warnMissingKeys;
        private readonly Dictionary<string, string> _strings = new Dictionary<string, string>();

        public event Action OnLocaleChanged;

        public YuCoLocalizationInstaller(string prefix, string[] locales, string locale, bool warnMissingKeys)
        {
            _prefix = prefix;
            _locales = locales;
            // An unsupported system locale falls back to the first one.
            _locale = locales.Contains(locale) ? locale : locales[0];
            _warnMissingKeys = warnMissingKeys;
        }

        public string Get(string key)
        {
            if (key != null && _strings.TryGetValue(key, out var value)) return value;
            if (_warnMissingKeys) Debug.LogWarning($"Localization: no '{_locale}' text for '{key}'");
            return key;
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
