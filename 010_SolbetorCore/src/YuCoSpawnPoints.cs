using System.Collections.Generic;
using UnityEngine;

namespace Solbetor.Core
{
    /// <summary>
    /// The scene's spawn points, in the order they are set.
    /// </summary>
    public sealed class YuCoSpawnPoints : YuCoSingletonBase<YuCoSpawnPoints>
    {
        [SerializeField] private Transform[] _spawnPoints = new Transform[0];

        public IReadOnlyList<Transform> SpawnPoints => _spawnPoints;
    }
}
