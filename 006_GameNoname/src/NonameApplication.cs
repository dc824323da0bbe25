/*
 * Sets up the game's application: the constructor registers a localization installer for English
 * and Russian that starts from the system language's locale. Initialization first awaits
 * localization, then invokes each global singleton getter.
 */
using System;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Solbetor.Core;
using Solbetor.ExtInput;

namespace Game.Noname
{
    public sealed class NonameApplication : YuCoApplicationDefinition
    {
        /// <summary>
        /// Each delegate is called only to read its Instance property, and its return value is
        /// discarded.
        /// </summary>
        private readonly Func<object>[] _globalSingletons =
        {
            // === Core Singletons ===
            () => YuInInputGlobal.Instance,
        };

        public NonameApplication(string prefix)
        {
            // === Localization ===
            Register<IYuCoLocalization>(
                new YuCoLocalizationInstaller(prefix, new[] { "en", "ru" }, Application.systemLanguage.ExtToLocale(), false)
            );
        }

        public override async UniTask InitializeAsync()
        {
            await Get<IYuCoLocalization>().InitializeAsync();

            InitializeSingletons();
        }

        private void InitializeSingletons()
        {
            foreach (var getMethod in _globalSingletons)
            {
                getMethod();
            }
        }
    }
}
