namespace Solbetor.Core
{
    public static class YuCoIntExtensions
    {
        /// <summary>
        /// Moves the index to the next of length slots, back to 0 after the last; returns it.
        /// </summary>
        public static int ExtIncreaseCycle(ref this int index, int length)
        {
            index = length > 0 ? (index + 1) % length : 0;
            return index;
        }

        /// <summary>
        /// A random index below length.
        /// </summary>
        public static int ExtRandom(this int length)
        {
            return UnityEngine.Random.Range(0, length);
        }
    }
}
