/*
 * Lifecycle stages of a Debug session, from Offline through Stopping.
 */
namespace Solbetor.GNO.DebugRuntime
{
    internal enum DebugSessionState
    {
        Offline,
        Starting,
        Lobby,
        Loading,
        InGame,
        Stopping
    }
}
