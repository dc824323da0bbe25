using System.Linq;
using UnityEngine;

namespace Solbetor.GNO.DebugRuntime
{
    public sealed partial class DebugMainMenu
    {
        /// <summary>
        /// Checks the configured level list; null when every level can be played, otherwise the
        /// message the menu shows in place of the play buttons.
        /// </summary>
        private string GetLevelsError()
        {
            if (_levels == null || _levels.Length == 0) return "No Debug levels are configured in DebugMainMenu.";
            foreach (string level in _levels)
            {
                if (string.IsNullOrWhiteSpace(level)) return "A Debug level name is empty in DebugMainMenu.";
                if (level == MainMenu) return "The Debug main menu cannot be listed as a level.";
                if (!Application.CanStreamedLevelBeLoaded(level)) return $"Debug level '{level}' is not in the build. Check the Debug Build Profile.";
            }
            if (_levels.Distinct().Count() != _levels.Length) return "A Debug level is listed twice in DebugMainMenu.";
            return null;
        }
    }
}
