// Stand-in for UnityEngine.Cursor: the hardware cursor's visibility and lock, kept as plain state.
namespace UnityEngine
{
    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }
}
