using System;
using Cysharp.Threading.Tasks;

namespace Solbetor.Core
{
    public static class YuCoApplicationBootstrap
    {
        /// <summary>
        /// Creates the application once, in a scene whose name starts with the prefix, and
        /// initializes it.
        /// </summary>
        public static async UniTask InitializeAsync(string prefix, Func<YuCoApplicationDefinition> factory)
        {
            if (YuCoApplication.Current != null || !YuCoApplication.IsSceneMatch(prefix)) return;

            var application = factory();
            YuCoApplication.Current = application;
            await application.InitializeAsync();
        }
    }
}
