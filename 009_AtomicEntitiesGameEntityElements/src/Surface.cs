/*
 * Tags a GameObject with a SurfaceType set in the inspector and readable at runtime.
 */
using UnityEngine;
using Solbetor.Core;

namespace AtomicEntities.GameEntity.Elements
{
    public sealed class Surface : YuCoMonoBehaviour
    {
        public SurfaceType SurfaceType => _type;

        [SerializeField] private SurfaceType _type;
    }
}
