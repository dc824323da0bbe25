/*
 * Holds the Debug character catalog, the default character ID and the movement speed as a Unity
 * asset. GetCharacter resolves an ID to its entry. Validate checks the whole asset and throws on
 * the first problem, naming the asset. It requires a non-empty list and a positive, finite speed.
 * Each entry needs a unique printable-ASCII ID, a prefab and a finite offset. The prefab must have
 * the two required components on its root and no networking, camera or listener components
 * anywhere.
 */
using System;
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;

namespace Solbetor.GNO.DebugRuntime
{
    /// <summary>
    /// The entire catalog of locally bundled Debug prefabs.
    /// </summary>
    [CreateAssetMenu(fileName = "DebugPlayerContextSettings",
                     menuName = "Solbetor/GNO/Debug Player Context Settings")]
    public sealed class DebugPlayerContextSettings : ScriptableObject
    {
        [SerializeField]
        private CharacterEntry[] characters;
        [SerializeField]
        private string defaultCharacterId = "capsule";
        [SerializeField, Min(0.1f)]
        private float movementSpeed = 5f;

        public IReadOnlyList<CharacterEntry> Characters => characters;
        public string DefaultCharacterId => defaultCharacterId;
        public float MovementSpeed => movementSpeed;

        /// <summary>
        /// Uses a linear search with exact, case-sensitive matching, skips null entries and returns
        /// the first match. An unknown or null ID throws instead of returning null.
        /// </summary>
        public CharacterEntry GetCharacter(string id)
        {
            if (characters != null)
                foreach (CharacterEntry entry in characters)
                    if (entry != null && entry.Id == id) return entry;
            throw new InvalidOperationException($"Debug character '{id}' is missing in {name}.");
        }

        public void Validate()
        {
            if (characters == null || characters.Length == 0)
                throw new InvalidOperationException($"Debug character list is empty in {name}.");
            // Speed is rechecked here, so NaN, infinities and values at or below zero fail
            // regardless of the inspector limit.
            if (!float.IsFinite(movementSpeed) || movementSpeed <= 0f)
                throw new InvalidOperationException($"Debug movement speed must be positive in {name}.");

            HashSet<string> ids = new(StringComparer.Ordinal);
            foreach (CharacterEntry entry in characters)
            {
                // Rejects null entries and IDs that are empty, all whitespace or longer than 32
                // characters. Spaces inside an ID still pass.
                if (entry == null || string.IsNullOrWhiteSpace(entry.Id) ||
                    entry.Id.Length > 32)
                    throw new InvalidOperationException(
                        $"Debug character needs a stable ID of 1–32 ASCII characters in {name}.");
                // Only codes 32 to 126 survive: anything above 127 fails the first test, and
                // control characters, including 127, fail the second. Being pure ASCII, a
                // 32-character ID is exactly 32 UTF-8 bytes.
                foreach (char character in entry.Id)
                    if (character > 127 || char.IsControl(character))
                        throw new InvalidOperationException(
                            $"Debug character ID '{entry.Id}' must use printable ASCII.");
                // The ordinal comparison makes 'Capsule' and 'capsule' two distinct IDs.
                if (!ids.Add(entry.Id))
                    throw new InvalidOperationException(
                        $"Duplicate Debug character ID '{entry.Id}' in {name}.");
                if (entry.Prefab == null)
                    throw new InvalidOperationException(
                        $"Debug character '{entry.Id}' has no prefab in {name}.");
                if (!float.IsFinite(entry.LocalOffset.x) ||
                    !float.IsFinite(entry.LocalOffset.y) ||
                    !float.IsFinite(entry.LocalOffset.z))
                    throw new InvalidOperationException(
                        $"Debug character '{entry.Id}' has an invalid spawn offset.");

                // Only the prefab root is checked for these two components.
                if (!entry.Prefab.TryGetComponent<AtomicEntities.GameEntity.Core.SceneGameEntity>(out _) ||
                    !entry.Prefab.TryGetComponent<DebugCharacterMovementInstaller>(out _))
                    throw new InvalidOperationException(
                        $"Debug prefab '{entry.Prefab.name}' requires SceneGameEntity and DebugCharacterMovementInstaller on its root.");
                // Searches the whole hierarchy, inactive children included, so a NetworkObject,
                // Camera or AudioListener anywhere in the prefab fails.
                if (entry.Prefab.GetComponentInChildren<NetworkObject>(true) != null ||
                    entry.Prefab.GetComponentInChildren<Camera>(true) != null ||
                    entry.Prefab.GetComponentInChildren<AudioListener>(true) != null)
                    throw new InvalidOperationException(
                        $"Debug character prefab '{entry.Prefab.name}' must contain gameplay components only. Camera and networking belong to the context.");
            }
            // Runs last and throws when the default ID matches no entry, including when it is
            // null.
            GetCharacter(defaultCharacterId);
        }

        [Serializable]
        public sealed class CharacterEntry
        {
            [SerializeField]
            private string id;
            [SerializeField]
            private string displayName;
            [SerializeField]
            private GameObject prefab;
            [SerializeField]
            private Vector3 localOffset;

            public string Id => id;
            public string DisplayName => displayName;
            public GameObject Prefab => prefab;
            public Vector3 LocalOffset => localOffset;
        }
    }
}
