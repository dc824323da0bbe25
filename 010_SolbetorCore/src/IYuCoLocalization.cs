/*
 * Localization contract: lookup by key, asynchronous initialization, and a locale-change event.
 */
using System;
using Cysharp.Threading.Tasks;

namespace Solbetor.Core
{
    public interface IYuCoLocalization
    {
        event Action OnLocaleChanged;
        string Get(string key);
        UniTask InitializeAsync();
    }
}
