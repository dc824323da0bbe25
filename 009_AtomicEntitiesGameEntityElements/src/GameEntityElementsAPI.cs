/*
 * Gives typed, named access to per-entity slots on IGameEntity. Each slot is a static key object,
 * and its Get, TryGet, Add, Has, Del and Set extension helpers read, test, store, remove or
 * replace the value filed under that key's Id. Every helper forwards straight to the matching
 * entity call, so what happens on a missing, duplicate or null value is decided by the entity
 * implementation, not here. The type initializer builds each key once, before any helper can read
 * it, and each key carries its own field name via nameof. One tag key works the same way but
 * stores nothing and has only has, add and delete helpers.
 */
using System.Runtime.CompilerServices;
using Atomic.Elements;
using Atomic.Entities;
using AtomicEntities.GameEntity.Core;
using Modules.BehaviourTree;
using UnityEngine;
using Solbetor.Core;

namespace AtomicEntities.GameEntity.Elements
{
#region API
    /// <summary>
    /// Static extension class, so a call site writes entity.GetHealth() instead of
    /// entity.GetValue&lt;IHealth&gt;(GameEntityElementsAPI.Health.Id). Every helper is a single
    /// expression. The AggressiveInlining option asks the JIT to inline the wrapper into its
    /// caller, but it is a hint and not a guarantee. Each helper and the key it reads are declared
    /// next to each other. To add a slot, copy a whole group and change the value type and the key
    /// field together. If only one is changed, the helpers and the key disagree on the type
    /// argument.
    /// </summary>
    [EntityExtensionsAPI]
    public static class GameEntityElementsAPI
    {
        /// <summary>
        /// Marker key with no payload, used only by HasDamageableTag, AddDamageableTag and
        /// DelDamageableTag at the end of the class. It goes through the entity's tag calls rather
        /// than the value calls, so nothing is stored under it. It is declared first, but all keys
        /// are static readonly and set by the type initializer, so the helpers see them regardless
        /// of where they appear. Declaration order would matter only if one key's initializer read
        /// another key.
        /// </summary>
        public static readonly TagKey<IGameEntity> Damageable = new TagKey<IGameEntity>(nameof(Damageable));

        /// <summary>
        /// Inside this class the bare name GameObject means two different things. As the type
        /// argument it resolves to UnityEngine.GameObject, because lookup in a type position
        /// ignores fields. In the argument, GameObject.Id is an expression, so the name binds to
        /// this class's key field declared a few lines below. The same split applies wherever a key
        /// field shares its name with a type.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static GameObject GetGameObject(this IGameEntity entity) => entity.GetValue<GameObject>(GameObject.Id);

        /// <summary>
        /// Non-throwing read that passes back the entity's bool and the value through the out
        /// parameter. As with the usual Try pattern, read value only when the call returns true.
        /// What the out value holds on failure is up to the entity.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool TryGetGameObject(this IGameEntity entity, out GameObject value) => entity.TryGetValue<GameObject>(GameObject.Id, out value);

        /// <summary>
        /// Returns nothing, unlike the tag helpers at the end, which pass back a bool. Any report
        /// of a clash with an existing GameObject slot therefore has to come from the entity's
        /// AddValue itself.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void AddGameObject(this IGameEntity entity, GameObject value) => entity.AddValue(GameObject.Id, value);

        /// <summary>
        /// Tests presence only and fetches nothing. A Has followed by a Get does two lookups where
        /// a single TryGet does one.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasGameObject(this IGameEntity entity) => entity.HasValue(GameObject.Id);

        /// <summary>
        /// Passes the entity's bool result back unchanged, so callers can tell whether the entity
        /// reported removing a value under this Id.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool DelGameObject(this IGameEntity entity) => entity.DelValue(GameObject.Id);

        /// <summary>
        /// Second write path to the same Id, through SetValue instead of AddValue. What SetValue
        /// does when the slot is absent, and what AddValue does when it is present, are both
        /// decided by the entity. Check that behaviour before mixing the two on one key.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void SetGameObject(this IGameEntity entity, GameObject value) => entity.SetValue(GameObject.Id, value);

        /// <summary>
        /// Key for the entity's Unity GameObject. nameof is resolved at compile time, so the name
        /// passed in is exactly the field name, here "GameObject". Renaming the field changes the
        /// name handed to the key. The helpers above use only its Id.
        /// </summary>
        public static readonly ValueKey<IGameEntity, GameObject> GameObject = new ValueKey<IGameEntity, GameObject>(nameof(GameObject));

        /// <summary>
        /// Every type position spells out UnityEngine.MonoBehaviour in full. The bare
        /// MonoBehaviour.Id in the argument resolves to the key field of the same name declared
        /// below.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static UnityEngine.MonoBehaviour GetMonoBehaviour(this IGameEntity entity) => entity.GetValue<UnityEngine.MonoBehaviour>(MonoBehaviour.Id);

        /// <summary>
        /// Same Try pattern as the GameObject slot. The out value is typed as the base
        /// MonoBehaviour, whatever concrete component was stored.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool TryGetMonoBehaviour(this IGameEntity entity, out UnityEngine.MonoBehaviour value) => entity.TryGetValue<UnityEngine.MonoBehaviour>(MonoBehaviour.Id, out value);

        /// <summary>
        /// Any class deriving from MonoBehaviour converts implicitly to the parameter type, so any
        /// component script can be passed here.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void AddMonoBehaviour(this IGameEntity entity, UnityEngine.MonoBehaviour value) => entity.AddValue(MonoBehaviour.Id, value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasMonoBehaviour(this IGameEntity entity) => entity.HasValue(MonoBehaviour.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool DelMonoBehaviour(this IGameEntity entity) => entity.DelValue(MonoBehaviour.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void SetMonoBehaviour(this IGameEntity entity, UnityEngine.MonoBehaviour value) => entity.SetValue(MonoBehaviour.Id, value);

        /// <summary>
        /// Slot typed as the MonoBehaviour base class. It accepts any derived component, but reads
        /// return only the base type, so a caller that needs the concrete script must cast or test
        /// the result.
        /// </summary>
        public static readonly ValueKey<IGameEntity, UnityEngine.MonoBehaviour> MonoBehaviour =
            new ValueKey<IGameEntity, UnityEngine.MonoBehaviour>(nameof(MonoBehaviour));

        /// <summary>
        /// Like the MonoBehaviour slot, this slot is typed by the Collider base class, so box,
        /// sphere, mesh and other collider subclasses all fit one slot. Code needing the specific
        /// collider shape must cast what comes back.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static UnityEngine.Collider GetCollider(this IGameEntity entity) => entity.GetValue<UnityEngine.Collider>(Collider.Id);

        /// <summary>
        /// Returns the entity's bool. The out collider is meaningful only when that bool is true.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool TryGetCollider(this IGameEntity entity, out UnityEngine.Collider value) => entity.TryGetValue<UnityEngine.Collider>(Collider.Id, out value);

        /// <summary>
        /// One Collider per entity under this key. An entity with several colliders can expose only
        /// the one chosen when this slot is filled.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void AddCollider(this IGameEntity entity, UnityEngine.Collider value) => entity.AddValue(Collider.Id, value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasCollider(this IGameEntity entity) => entity.HasValue(Collider.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool DelCollider(this IGameEntity entity) => entity.DelValue(Collider.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void SetCollider(this IGameEntity entity, UnityEngine.Collider value) => entity.SetValue(Collider.Id, value);

        /// <summary>
        /// Key for the entity's Collider. Its name string is "Collider", produced by nameof from
        /// the field name.
        /// </summary>
        public static readonly ValueKey<IGameEntity, UnityEngine.Collider> Collider = new ValueKey<IGameEntity, UnityEngine.Collider>(nameof(Collider));

        /// <summary>
        /// The helpers and key are spelled RigidBody, while the Unity type they store is
        /// UnityEngine.Rigidbody. Searches for either should cover both spellings.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static UnityEngine.Rigidbody GetRigidBody(this IGameEntity entity) => entity.GetValue<UnityEngine.Rigidbody>(RigidBody.Id);

        /// <summary>
        /// Non-throwing read of the Rigidbody slot, following the same bool-plus-out pattern as the
        /// other slots.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool TryGetRigidBody(this IGameEntity entity, out UnityEngine.Rigidbody value) => entity.TryGetValue<UnityEngine.Rigidbody>(RigidBody.Id, out value);

        /// <summary>
        /// Stores the Rigidbody reference under the RigidBody Id. Add returns nothing, so any clash
        /// with an existing value is the entity's to report.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void AddRigidBody(this IGameEntity entity, UnityEngine.Rigidbody value) => entity.AddValue(RigidBody.Id, value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasRigidBody(this IGameEntity entity) => entity.HasValue(RigidBody.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool DelRigidBody(this IGameEntity entity) => entity.DelValue(RigidBody.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void SetRigidBody(this IGameEntity entity, UnityEngine.Rigidbody value) => entity.SetValue(RigidBody.Id, value);

        /// <summary>
        /// Key for the physics body. Its nameof name is "RigidBody", not the Unity type's spelling.
        /// </summary>
        public static readonly ValueKey<IGameEntity, UnityEngine.Rigidbody> RigidBody = new ValueKey<IGameEntity, UnityEngine.Rigidbody>(nameof(RigidBody));

        /// <summary>
        /// Holds the Transform component itself. The TransformPosition, TransformRotation,
        /// TransformScale and TransformForward slots further down each hold a separate variable
        /// object. Nothing in this class keeps them in step, so whether writing a variable moves
        /// this transform depends on the object stored in that slot.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static UnityEngine.Transform GetTransform(this IGameEntity entity) => entity.GetValue<UnityEngine.Transform>(Transform.Id);

        /// <summary>
        /// Try form of the Transform read. It returns false through the entity rather than failing
        /// when the slot is absent, as far as the entity's TryGetValue does so.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool TryGetTransform(this IGameEntity entity, out UnityEngine.Transform value) => entity.TryGetValue<UnityEngine.Transform>(Transform.Id, out value);

        /// <summary>
        /// Fills the Transform slot only. It does not create the position, rotation, scale or
        /// forward variables, which need their own Add calls.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void AddTransform(this IGameEntity entity, UnityEngine.Transform value) => entity.AddValue(Transform.Id, value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasTransform(this IGameEntity entity) => entity.HasValue(Transform.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool DelTransform(this IGameEntity entity) => entity.DelValue(Transform.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void SetTransform(this IGameEntity entity, UnityEngine.Transform value) => entity.SetValue(Transform.Id, value);

        /// <summary>
        /// Key for the Transform component. Its nameof name is "Transform". TransformStartPoint
        /// later holds a different type under a different key.
        /// </summary>
        public static readonly ValueKey<IGameEntity, UnityEngine.Transform> Transform = new ValueKey<IGameEntity, UnityEngine.Transform>(nameof(Transform));

        /// <summary>
        /// The animator, transform and collision dispatcher slots that follow are three independent
        /// keys. An entity may carry any subset of them, so code that does not know the entity's
        /// setup should use TryGet or Has before Get.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static YuCoAnimatorDispatcher GetAnimatorDispatcher(this IGameEntity entity) => entity.GetValue<YuCoAnimatorDispatcher>(AnimatorDispatcher.Id);

        /// <summary>
        /// Returns the entity's bool and, on success, the stored YuCoAnimatorDispatcher through the
        /// out parameter.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool TryGetAnimatorDispatcher(this IGameEntity entity, out YuCoAnimatorDispatcher value) => entity.TryGetValue<YuCoAnimatorDispatcher>(AnimatorDispatcher.Id, out value);

        /// <summary>
        /// The parameter is typed YuCoAnimatorDispatcher, so a value must convert to that type to
        /// be stored through this helper.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void AddAnimatorDispatcher(this IGameEntity entity, YuCoAnimatorDispatcher value) => entity.AddValue(AnimatorDispatcher.Id, value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasAnimatorDispatcher(this IGameEntity entity) => entity.HasValue(AnimatorDispatcher.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool DelAnimatorDispatcher(this IGameEntity entity) => entity.DelValue(AnimatorDispatcher.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void SetAnimatorDispatcher(this IGameEntity entity, YuCoAnimatorDispatcher value) => entity.SetValue(AnimatorDispatcher.Id, value);

        /// <summary>
        /// Key for the animator dispatcher. It is split over two lines only for width, and its
        /// nameof name is "AnimatorDispatcher".
        /// </summary>
        public static readonly ValueKey<IGameEntity, YuCoAnimatorDispatcher>
            AnimatorDispatcher = new ValueKey<IGameEntity, YuCoAnimatorDispatcher>(nameof(AnimatorDispatcher));

        /// <summary>
        /// Dispatcher slot separate from the Transform component slot. Filling one does not fill
        /// the other.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static YuCoTransformDispatcher GetTransformDispatcher(this IGameEntity entity) => entity.GetValue<YuCoTransformDispatcher>(TransformDispatcher.Id);

        /// <summary>
        /// Non-throwing read of the transform dispatcher, using the same bool-plus-out contract as
        /// the neighbouring slots.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool TryGetTransformDispatcher(this IGameEntity entity, out YuCoTransformDispatcher value) => entity.TryGetValue<YuCoTransformDispatcher>(TransformDispatcher.Id, out value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void AddTransformDispatcher(this IGameEntity entity, YuCoTransformDispatcher value) => entity.AddValue(TransformDispatcher.Id, value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasTransformDispatcher(this IGameEntity entity) => entity.HasValue(TransformDispatcher.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool DelTransformDispatcher(this IGameEntity entity) => entity.DelValue(TransformDispatcher.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void SetTransformDispatcher(this IGameEntity entity, YuCoTransformDispatcher value) => entity.SetValue(TransformDispatcher.Id, value);

        /// <summary>
        /// Key for the transform dispatcher, with nameof name "TransformDispatcher".
        /// </summary>
        public static readonly ValueKey<IGameEntity, YuCoTransformDispatcher>
            TransformDispatcher = new ValueKey<IGameEntity, YuCoTransformDispatcher>(nameof(TransformDispatcher));

        /// <summary>
        /// Collision dispatcher slot, kept apart from the Collider slot. Both can be present, and
        /// this class ties neither to the other.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static YuCoCollisionDispatcher GetCollisionDispatcher(this IGameEntity entity) => entity.GetValue<YuCoCollisionDispatcher>(CollisionDispatcher.Id);

        /// <summary>
        /// Try form for the collision dispatcher. Read the out value only when the call returns
        /// true.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool TryGetCollisionDispatcher(this IGameEntity entity, out YuCoCollisionDispatcher value) => entity.TryGetValue<YuCoCollisionDispatcher>(CollisionDispatcher.Id, out value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void AddCollisionDispatcher(this IGameEntity entity, YuCoCollisionDispatcher value) => entity.AddValue(CollisionDispatcher.Id, value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasCollisionDispatcher(this IGameEntity entity) => entity.HasValue(CollisionDispatcher.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool DelCollisionDispatcher(this IGameEntity entity) => entity.DelValue(CollisionDispatcher.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void SetCollisionDispatcher(this IGameEntity entity, YuCoCollisionDispatcher value) => entity.SetValue(CollisionDispatcher.Id, value);

        /// <summary>
        /// Key for the collision dispatcher, with nameof name "CollisionDispatcher".
        /// </summary>
        public static readonly ValueKey<IGameEntity, YuCoCollisionDispatcher>
            CollisionDispatcher = new ValueKey<IGameEntity, YuCoCollisionDispatcher>(nameof(CollisionDispatcher));

        /// <summary>
        /// TransformForward, TransformPosition and TransformScale all hold
        /// IVariable&lt;Vector3&gt;. Passing the wrong one of these keys to a generic entity call
        /// therefore still compiles, and only the key's Id tells the slots apart. Prefer these
        /// named helpers over raw GetValue calls so the key and the slot cannot be crossed.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IVariable<Vector3> GetTransformForward(this IGameEntity entity) => entity.GetValue<IVariable<Vector3>>(TransformForward.Id);

        /// <summary>
        /// Returns the entity's bool. The out variable is the stored object, not a copy of its
        /// current vector.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool TryGetTransformForward(this IGameEntity entity, out IVariable<Vector3> value) => entity.TryGetValue<IVariable<Vector3>>(TransformForward.Id, out value);

        /// <summary>
        /// Stores a variable object rather than a vector. Later writes through that object need no
        /// further Set here, because the slot keeps the same reference.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void AddTransformForward(this IGameEntity entity, IVariable<Vector3> value) => entity.AddValue(TransformForward.Id, value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasTransformForward(this IGameEntity entity) => entity.HasValue(TransformForward.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool DelTransformForward(this IGameEntity entity) => entity.DelValue(TransformForward.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void SetTransformForward(this IGameEntity entity, IVariable<Vector3> value) => entity.SetValue(TransformForward.Id, value);

        /// <summary>
        /// Key for the forward-direction variable, with nameof name "TransformForward".
        /// </summary>
        public static readonly ValueKey<IGameEntity, IVariable<Vector3>> TransformForward = new ValueKey<IGameEntity, IVariable<Vector3>>(nameof(TransformForward));

        /// <summary>
        /// Returns the variable object, not a Vector3 snapshot. Callers read or write its value
        /// through it, and every holder of the same object sees the change.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IVariable<Vector3> GetTransformPosition(this IGameEntity entity) => entity.GetValue<IVariable<Vector3>>(TransformPosition.Id);

        /// <summary>
        /// Try form of the position read. A true result means the variable object is handed back,
        /// from which the current position can be read.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool TryGetTransformPosition(this IGameEntity entity, out IVariable<Vector3> value) => entity.TryGetValue<IVariable<Vector3>>(TransformPosition.Id, out value);

        /// <summary>
        /// Stores the position variable. The entity keeps this reference under the
        /// TransformPosition Id until Del or Set replaces it.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void AddTransformPosition(this IGameEntity entity, IVariable<Vector3> value) => entity.AddValue(TransformPosition.Id, value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasTransformPosition(this IGameEntity entity) => entity.HasValue(TransformPosition.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool DelTransformPosition(this IGameEntity entity) => entity.DelValue(TransformPosition.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void SetTransformPosition(this IGameEntity entity, IVariable<Vector3> value) => entity.SetValue(TransformPosition.Id, value);

        /// <summary>
        /// Key for the position variable. It is a separate Id from TransformForward and
        /// TransformScale, though all three share the same value type.
        /// </summary>
        public static readonly ValueKey<IGameEntity, IVariable<Vector3>>
            TransformPosition = new ValueKey<IGameEntity, IVariable<Vector3>>(nameof(TransformPosition));

        /// <summary>
        /// The only slot here holding IVariable&lt;Quaternion&gt;, so its type alone separates it
        /// from the vector-based transform slots.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IVariable<Quaternion> GetTransformRotation(this IGameEntity entity) => entity.GetValue<IVariable<Quaternion>>(TransformRotation.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool
            TryGetTransformRotation(this IGameEntity entity, out IVariable<Quaternion> value) =>
            entity.TryGetValue<IVariable<Quaternion>>(TransformRotation.Id, out value);

        /// <summary>
        /// Stores the rotation variable object. Values read later come from whatever that object
        /// holds at the time.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void AddTransformRotation(this IGameEntity entity, IVariable<Quaternion> value) => entity.AddValue(TransformRotation.Id, value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasTransformRotation(this IGameEntity entity) => entity.HasValue(TransformRotation.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool DelTransformRotation(this IGameEntity entity) => entity.DelValue(TransformRotation.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void SetTransformRotation(this IGameEntity entity, IVariable<Quaternion> value) => entity.SetValue(TransformRotation.Id, value);

        /// <summary>
        /// Key for the rotation variable, with nameof name "TransformRotation".
        /// </summary>
        public static readonly ValueKey<IGameEntity, IVariable<Quaternion>>
            TransformRotation = new ValueKey<IGameEntity, IVariable<Quaternion>>(nameof(TransformRotation));

        /// <summary>
        /// Third IVariable&lt;Vector3&gt; slot. Mixing it up with the position or forward key would
        /// compile and silently read the wrong variable.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IVariable<Vector3> GetTransformScale(this IGameEntity entity) => entity.GetValue<IVariable<Vector3>>(TransformScale.Id);

        /// <summary>
        /// Try form of the scale read, returning the entity's bool.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool TryGetTransformScale(this IGameEntity entity, out IVariable<Vector3> value) => entity.TryGetValue<IVariable<Vector3>>(TransformScale.Id, out value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void AddTransformScale(this IGameEntity entity, IVariable<Vector3> value) => entity.AddValue(TransformScale.Id, value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasTransformScale(this IGameEntity entity) => entity.HasValue(TransformScale.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool DelTransformScale(this IGameEntity entity) => entity.DelValue(TransformScale.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void SetTransformScale(this IGameEntity entity, IVariable<Vector3> value) => entity.SetValue(TransformScale.Id, value);

        /// <summary>
        /// Key for the scale variable, with nameof name "TransformScale".
        /// </summary>
        public static readonly ValueKey<IGameEntity, IVariable<Vector3>>
            TransformScale = new ValueKey<IGameEntity, IVariable<Vector3>>(nameof(TransformScale));

        /// <summary>
        /// Slot typed by the IYuCoMechanicFlags interface. Any implementation can be stored, and
        /// reads return only that interface.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IYuCoMechanicFlags GetMechanicFlags(this IGameEntity entity) => entity.GetValue<IYuCoMechanicFlags>(MechanicFlags.Id);

        /// <summary>
        /// Returns the entity's bool and passes the flags object out on success.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool TryGetMechanicFlags(this IGameEntity entity, out IYuCoMechanicFlags value) => entity.TryGetValue<IYuCoMechanicFlags>(MechanicFlags.Id, out value);

        /// <summary>
        /// Stores the flags object by reference under the MechanicFlags Id.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void AddMechanicFlags(this IGameEntity entity, IYuCoMechanicFlags value) => entity.AddValue(MechanicFlags.Id, value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasMechanicFlags(this IGameEntity entity) => entity.HasValue(MechanicFlags.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool DelMechanicFlags(this IGameEntity entity) => entity.DelValue(MechanicFlags.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void SetMechanicFlags(this IGameEntity entity, IYuCoMechanicFlags value) => entity.SetValue(MechanicFlags.Id, value);

        /// <summary>
        /// Key for the mechanic flags, with nameof name "MechanicFlags".
        /// </summary>
        public static readonly ValueKey<IGameEntity, IYuCoMechanicFlags> MechanicFlags = new ValueKey<IGameEntity, IYuCoMechanicFlags>(nameof(MechanicFlags));

        /// <summary>
        /// HumanMotor and HumanMotorUpdate are two separate slots, one typed by the behaviour type
        /// and one by the update interface. This class does not tie them together, so an entity may
        /// fill them with the same object, with different objects or with only one.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Solbetor.Kinematic.Engine.YuKiHumanMotorBehaviour GetHumanMotor(this IGameEntity entity) => entity.GetValue<Solbetor.Kinematic.Engine.YuKiHumanMotorBehaviour>(HumanMotor.Id);

        /// <summary>
        /// Try form for the human motor. The type argument and the out parameter both use the fully
        /// qualified name.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool
            TryGetHumanMotor(this IGameEntity entity, out Solbetor.Kinematic.Engine.YuKiHumanMotorBehaviour value) => entity.TryGetValue<Solbetor.Kinematic.Engine.YuKiHumanMotorBehaviour>(
            HumanMotor.Id, out value);

        /// <summary>
        /// Stores the motor under the HumanMotor Id. It does not fill the HumanMotorUpdate slot,
        /// which needs its own Add.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void AddHumanMotor(this IGameEntity entity, Solbetor.Kinematic.Engine.YuKiHumanMotorBehaviour value) => entity.AddValue(HumanMotor.Id, value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasHumanMotor(this IGameEntity entity) => entity.HasValue(HumanMotor.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool DelHumanMotor(this IGameEntity entity) => entity.DelValue(HumanMotor.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void SetHumanMotor(this IGameEntity entity, Solbetor.Kinematic.Engine.YuKiHumanMotorBehaviour value) => entity.SetValue(HumanMotor.Id, value);

        /// <summary>
        /// The value type is named fully qualified from the Solbetor.Kinematic.Engine namespace, which
        /// is not imported at the top of the file.
        /// </summary>
        public static readonly ValueKey<IGameEntity, Solbetor.Kinematic.Engine.YuKiHumanMotorBehaviour>
            HumanMotor = new ValueKey<IGameEntity, Solbetor.Kinematic.Engine.YuKiHumanMotorBehaviour>(nameof(HumanMotor));

        /// <summary>
        /// Reads the update-interface slot. Its return type is the interface, so only members of
        /// IYuKiHumanMotorUpdate are reachable without a cast.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Solbetor.Kinematic.Engine.IYuKiHumanMotorUpdate GetHumanMotorUpdate(this IGameEntity entity) => entity.GetValue<Solbetor.Kinematic.Engine.IYuKiHumanMotorUpdate>(HumanMotorUpdate.Id);

        /// <summary>
        /// Try form of the motor-update read. The out parameter uses the same fully qualified
        /// interface type as the key.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool
            TryGetHumanMotorUpdate(this IGameEntity entity, out Solbetor.Kinematic.Engine.IYuKiHumanMotorUpdate value) => entity.TryGetValue<Solbetor.Kinematic.Engine.IYuKiHumanMotorUpdate>(
            HumanMotorUpdate.Id, out value);

        /// <summary>
        /// Stores any implementation of the update interface. It need not be the object in the
        /// HumanMotor slot.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void AddHumanMotorUpdate(this IGameEntity entity, Solbetor.Kinematic.Engine.IYuKiHumanMotorUpdate value) => entity.AddValue(HumanMotorUpdate.Id, value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasHumanMotorUpdate(this IGameEntity entity) => entity.HasValue(HumanMotorUpdate.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool DelHumanMotorUpdate(this IGameEntity entity) => entity.DelValue(HumanMotorUpdate.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void
            SetHumanMotorUpdate(this IGameEntity entity, Solbetor.Kinematic.Engine.IYuKiHumanMotorUpdate value) => entity.SetValue(HumanMotorUpdate.Id, value);

        /// <summary>
        /// Key for the motor-update interface, with nameof name "HumanMotorUpdate".
        /// </summary>
        public static readonly ValueKey<IGameEntity, Solbetor.Kinematic.Engine.IYuKiHumanMotorUpdate>
            HumanMotorUpdate = new ValueKey<IGameEntity, Solbetor.Kinematic.Engine.IYuKiHumanMotorUpdate>(nameof(HumanMotorUpdate));

        /// <summary>
        /// Aim, Stun, Health, Control, Select and Selectable are each one interface-typed slot.
        /// Each is stored and read as its interface, so the implementing class can change without
        /// touching these helpers.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IAim GetAim(this IGameEntity entity) => entity.GetValue<IAim>(Aim.Id);

        /// <summary>
        /// Returns the entity's bool. The out IAim is the stored reference when the call succeeds.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool TryGetAim(this IGameEntity entity, out IAim value) => entity.TryGetValue<IAim>(Aim.Id, out value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void AddAim(this IGameEntity entity, IAim value) => entity.AddValue(Aim.Id, value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasAim(this IGameEntity entity) => entity.HasValue(Aim.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool DelAim(this IGameEntity entity) => entity.DelValue(Aim.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void SetAim(this IGameEntity entity, IAim value) => entity.SetValue(Aim.Id, value);

        /// <summary>
        /// Key for the aim component, with nameof name "Aim".
        /// </summary>
        public static readonly ValueKey<IGameEntity, IAim> Aim = new ValueKey<IGameEntity, IAim>(nameof(Aim));

        /// <summary>
        /// Reads the stun component as IStun. This class does not decide whether a stun is active;
        /// that lives in the stored object.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IStun GetStun(this IGameEntity entity) => entity.GetValue<IStun>(Stun.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool TryGetStun(this IGameEntity entity, out IStun value) => entity.TryGetValue<IStun>(Stun.Id, out value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void AddStun(this IGameEntity entity, IStun value) => entity.AddValue(Stun.Id, value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasStun(this IGameEntity entity) => entity.HasValue(Stun.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool DelStun(this IGameEntity entity) => entity.DelValue(Stun.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void SetStun(this IGameEntity entity, IStun value) => entity.SetValue(Stun.Id, value);

        /// <summary>
        /// Key for the stun component, with nameof name "Stun".
        /// </summary>
        public static readonly ValueKey<IGameEntity, IStun> Stun = new ValueKey<IGameEntity, IStun>(nameof(Stun));

        /// <summary>
        /// Reads the health component as IHealth. Callers should use TryGetHealth or HasHealth for
        /// entities that may lack health.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IHealth GetHealth(this IGameEntity entity) => entity.GetValue<IHealth>(Health.Id);

        /// <summary>
        /// Non-throwing health read, useful where both entities with and without health pass
        /// through the same code.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool TryGetHealth(this IGameEntity entity, out IHealth value) => entity.TryGetValue<IHealth>(Health.Id, out value);

        /// <summary>
        /// Stores the health component. It does not add the Damageable tag, which is a separate
        /// call at the end of the class.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void AddHealth(this IGameEntity entity, IHealth value) => entity.AddValue(Health.Id, value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasHealth(this IGameEntity entity) => entity.HasValue(Health.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool DelHealth(this IGameEntity entity) => entity.DelValue(Health.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void SetHealth(this IGameEntity entity, IHealth value) => entity.SetValue(Health.Id, value);

        /// <summary>
        /// Key for the health component, with nameof name "Health".
        /// </summary>
        public static readonly ValueKey<IGameEntity, IHealth> Health = new ValueKey<IGameEntity, IHealth>(nameof(Health));

        /// <summary>
        /// Reads the control component as IControl, stored under its own Id.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IControl GetControl(this IGameEntity entity) => entity.GetValue<IControl>(Control.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool TryGetControl(this IGameEntity entity, out IControl value) => entity.TryGetValue<IControl>(Control.Id, out value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void AddControl(this IGameEntity entity, IControl value) => entity.AddValue(Control.Id, value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasControl(this IGameEntity entity) => entity.HasValue(Control.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool DelControl(this IGameEntity entity) => entity.DelValue(Control.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void SetControl(this IGameEntity entity, IControl value) => entity.SetValue(Control.Id, value);

        /// <summary>
        /// Key for the control component, with nameof name "Control".
        /// </summary>
        public static readonly ValueKey<IGameEntity, IControl> Control = new ValueKey<IGameEntity, IControl>(nameof(Control));

        /// <summary>
        /// Select, Selectable and SelectableSelected are three distinct keys. Select holds an
        /// ISelect, Selectable an ISelectable, and SelectableSelected a reactive bool. Filling one
        /// leaves the others untouched.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ISelect GetSelect(this IGameEntity entity) => entity.GetValue<ISelect>(Select.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool TryGetSelect(this IGameEntity entity, out ISelect value) => entity.TryGetValue<ISelect>(Select.Id, out value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void AddSelect(this IGameEntity entity, ISelect value) => entity.AddValue(Select.Id, value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasSelect(this IGameEntity entity) => entity.HasValue(Select.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool DelSelect(this IGameEntity entity) => entity.DelValue(Select.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void SetSelect(this IGameEntity entity, ISelect value) => entity.SetValue(Select.Id, value);

        /// <summary>
        /// Key for the select component, with nameof name "Select".
        /// </summary>
        public static readonly ValueKey<IGameEntity, ISelect> Select = new ValueKey<IGameEntity, ISelect>(nameof(Select));

        /// <summary>
        /// Reads the selectable component. Its selected flag, if the entity keeps one, sits in the
        /// separate SelectableSelected slot.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ISelectable GetSelectable(this IGameEntity entity) => entity.GetValue<ISelectable>(Selectable.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool TryGetSelectable(this IGameEntity entity, out ISelectable value) => entity.TryGetValue<ISelectable>(Selectable.Id, out value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void AddSelectable(this IGameEntity entity, ISelectable value) => entity.AddValue(Selectable.Id, value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasSelectable(this IGameEntity entity) => entity.HasValue(Selectable.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool DelSelectable(this IGameEntity entity) => entity.DelValue(Selectable.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void SetSelectable(this IGameEntity entity, ISelectable value) => entity.SetValue(Selectable.Id, value);

        /// <summary>
        /// Key for the selectable component, with nameof name "Selectable".
        /// </summary>
        public static readonly ValueKey<IGameEntity, ISelectable> Selectable = new ValueKey<IGameEntity, ISelectable>(nameof(Selectable));

        /// <summary>
        /// Carryable, Carrier and CarryableTransfer are three independent interface slots. An
        /// entity may hold any of them, so code moving items between entities should check each
        /// slot it needs.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ICarryable GetCarryable(this IGameEntity entity) => entity.GetValue<ICarryable>(Carryable.Id);

        /// <summary>
        /// Try form for the carryable component, returning the entity's bool.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool TryGetCarryable(this IGameEntity entity, out ICarryable value) => entity.TryGetValue<ICarryable>(Carryable.Id, out value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void AddCarryable(this IGameEntity entity, ICarryable value) => entity.AddValue(Carryable.Id, value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasCarryable(this IGameEntity entity) => entity.HasValue(Carryable.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool DelCarryable(this IGameEntity entity) => entity.DelValue(Carryable.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void SetCarryable(this IGameEntity entity, ICarryable value) => entity.SetValue(Carryable.Id, value);

        /// <summary>
        /// Key for the carryable component, with nameof name "Carryable".
        /// </summary>
        public static readonly ValueKey<IGameEntity, ICarryable> Carryable = new ValueKey<IGameEntity, ICarryable>(nameof(Carryable));

        /// <summary>
        /// Reads the carrier component as ICarrier under its own Id, separate from Carryable.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ICarrier GetCarrier(this IGameEntity entity) => entity.GetValue<ICarrier>(Carrier.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool TryGetCarrier(this IGameEntity entity, out ICarrier value) => entity.TryGetValue<ICarrier>(Carrier.Id, out value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void AddCarrier(this IGameEntity entity, ICarrier value) => entity.AddValue(Carrier.Id, value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasCarrier(this IGameEntity entity) => entity.HasValue(Carrier.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool DelCarrier(this IGameEntity entity) => entity.DelValue(Carrier.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void SetCarrier(this IGameEntity entity, ICarrier value) => entity.SetValue(Carrier.Id, value);

        /// <summary>
        /// Key for the carrier component, with nameof name "Carrier".
        /// </summary>
        public static readonly ValueKey<IGameEntity, ICarrier> Carrier = new ValueKey<IGameEntity, ICarrier>(nameof(Carrier));

        /// <summary>
        /// Reads the transfer component as ICarryableTransfer. This class only stores it and never
        /// calls into it.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ICarryableTransfer GetCarryableTransfer(this IGameEntity entity) => entity.GetValue<ICarryableTransfer>(CarryableTransfer.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool TryGetCarryableTransfer(this IGameEntity entity, out ICarryableTransfer value) => entity.TryGetValue<ICarryableTransfer>(CarryableTransfer.Id, out value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void AddCarryableTransfer(this IGameEntity entity, ICarryableTransfer value) => entity.AddValue(CarryableTransfer.Id, value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasCarryableTransfer(this IGameEntity entity) => entity.HasValue(CarryableTransfer.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool DelCarryableTransfer(this IGameEntity entity) => entity.DelValue(CarryableTransfer.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void SetCarryableTransfer(this IGameEntity entity, ICarryableTransfer value) => entity.SetValue(CarryableTransfer.Id, value);

        /// <summary>
        /// Key for the carryable-transfer component, with nameof name "CarryableTransfer".
        /// </summary>
        public static readonly ValueKey<IGameEntity, ICarryableTransfer>
            CarryableTransfer = new ValueKey<IGameEntity, ICarryableTransfer>(nameof(CarryableTransfer));

        /// <summary>
        /// Reads the IVisualHolders object. The plural is part of the interface name, and the slot
        /// still holds one object.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IVisualHolders GetVisualHolders(this IGameEntity entity) => entity.GetValue<IVisualHolders>(VisualHolders.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool TryGetVisualHolders(this IGameEntity entity, out IVisualHolders value) => entity.TryGetValue<IVisualHolders>(VisualHolders.Id, out value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void AddVisualHolders(this IGameEntity entity, IVisualHolders value) => entity.AddValue(VisualHolders.Id, value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasVisualHolders(this IGameEntity entity) => entity.HasValue(VisualHolders.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool DelVisualHolders(this IGameEntity entity) => entity.DelValue(VisualHolders.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void SetVisualHolders(this IGameEntity entity, IVisualHolders value) => entity.SetValue(VisualHolders.Id, value);

        /// <summary>
        /// Key for the visual holders, with nameof name "VisualHolders".
        /// </summary>
        public static readonly ValueKey<IGameEntity, IVisualHolders> VisualHolders = new ValueKey<IGameEntity, IVisualHolders>(nameof(VisualHolders));

        /// <summary>
        /// GameTags is a value slot holding an IGameTags object. The Damageable marker instead uses
        /// the entity's HasTag, AddTag and DelTag calls and stores no object, so the two are
        /// unrelated mechanisms.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IGameTags GetGameTags(this IGameEntity entity) => entity.GetValue<IGameTags>(GameTags.Id);

        /// <summary>
        /// Returns the entity's bool and the IGameTags object on success.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool TryGetGameTags(this IGameEntity entity, out IGameTags value) => entity.TryGetValue<IGameTags>(GameTags.Id, out value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void AddGameTags(this IGameEntity entity, IGameTags value) => entity.AddValue(GameTags.Id, value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasGameTags(this IGameEntity entity) => entity.HasValue(GameTags.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool DelGameTags(this IGameEntity entity) => entity.DelValue(GameTags.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void SetGameTags(this IGameEntity entity, IGameTags value) => entity.SetValue(GameTags.Id, value);

        /// <summary>
        /// Key for the game-tags object, with nameof name "GameTags".
        /// </summary>
        public static readonly ValueKey<IGameEntity, IGameTags> GameTags = new ValueKey<IGameEntity, IGameTags>(nameof(GameTags));

        /// <summary>
        /// Holds an IReactiveVariable&lt;bool&gt;, the same type as AiEnabled further down. Only
        /// the key separates them, which these named helpers keep straight.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IReactiveVariable<bool> GetSelectableSelected(this IGameEntity entity) => entity.GetValue<IReactiveVariable<bool>>(SelectableSelected.Id);

        /// <summary>
        /// Try form of the selected-flag read. The out variable is the reactive object itself, not
        /// a bool snapshot.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool TryGetSelectableSelected(this IGameEntity entity, out IReactiveVariable<bool> value) => entity.TryGetValue<IReactiveVariable<bool>>(SelectableSelected.Id, out value);

        /// <summary>
        /// Stores the reactive flag object. Code that keeps the reference can change the flag later
        /// without calling Set again.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void AddSelectableSelected(this IGameEntity entity, IReactiveVariable<bool> value) => entity.AddValue(SelectableSelected.Id, value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasSelectableSelected(this IGameEntity entity) => entity.HasValue(SelectableSelected.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool DelSelectableSelected(this IGameEntity entity) => entity.DelValue(SelectableSelected.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void SetSelectableSelected(this IGameEntity entity, IReactiveVariable<bool> value) => entity.SetValue(SelectableSelected.Id, value);

        /// <summary>
        /// Key for the selected flag, with nameof name "SelectableSelected".
        /// </summary>
        public static readonly ValueKey<IGameEntity, IReactiveVariable<bool>>
            SelectableSelected = new ValueKey<IGameEntity, IReactiveVariable<bool>>(nameof(SelectableSelected));

        /// <summary>
        /// Interactable, Mountable, InteractSelected and InteractZone are four separate interface
        /// slots with their own Ids. The interaction helpers in this class do not depend on one
        /// another.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IInteractable GetInteractable(this IGameEntity entity) => entity.GetValue<IInteractable>(Interactable.Id);

        /// <summary>
        /// Returns the entity's bool and passes out the IInteractable on success.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool TryGetInteractable(this IGameEntity entity, out IInteractable value) => entity.TryGetValue<IInteractable>(Interactable.Id, out value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void AddInteractable(this IGameEntity entity, IInteractable value) => entity.AddValue(Interactable.Id, value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasInteractable(this IGameEntity entity) => entity.HasValue(Interactable.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool DelInteractable(this IGameEntity entity) => entity.DelValue(Interactable.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void SetInteractable(this IGameEntity entity, IInteractable value) => entity.SetValue(Interactable.Id, value);

        /// <summary>
        /// Key for the interactable component, with nameof name "Interactable".
        /// </summary>
        public static readonly ValueKey<IGameEntity, IInteractable> Interactable = new ValueKey<IGameEntity, IInteractable>(nameof(Interactable));

        /// <summary>
        /// Reads the mountable component as IMountable.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IMountable GetMountable(this IGameEntity entity) => entity.GetValue<IMountable>(Mountable.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool TryGetMountable(this IGameEntity entity, out IMountable value) => entity.TryGetValue<IMountable>(Mountable.Id, out value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void AddMountable(this IGameEntity entity, IMountable value) => entity.AddValue(Mountable.Id, value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasMountable(this IGameEntity entity) => entity.HasValue(Mountable.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool DelMountable(this IGameEntity entity) => entity.DelValue(Mountable.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void SetMountable(this IGameEntity entity, IMountable value) => entity.SetValue(Mountable.Id, value);

        /// <summary>
        /// Key for the mountable component, with nameof name "Mountable".
        /// </summary>
        public static readonly ValueKey<IGameEntity, IMountable> Mountable = new ValueKey<IGameEntity, IMountable>(nameof(Mountable));

        /// <summary>
        /// Reads the IInteractSelected object, which is stored apart from the Interactable slot.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IInteractSelected GetInteractSelected(this IGameEntity entity) => entity.GetValue<IInteractSelected>(InteractSelected.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool TryGetInteractSelected(this IGameEntity entity, out IInteractSelected value) => entity.TryGetValue<IInteractSelected>(InteractSelected.Id, out value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void AddInteractSelected(this IGameEntity entity, IInteractSelected value) => entity.AddValue(InteractSelected.Id, value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasInteractSelected(this IGameEntity entity) => entity.HasValue(InteractSelected.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool DelInteractSelected(this IGameEntity entity) => entity.DelValue(InteractSelected.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void SetInteractSelected(this IGameEntity entity, IInteractSelected value) => entity.SetValue(InteractSelected.Id, value);

        /// <summary>
        /// Key for the interact-selected component, with nameof name "InteractSelected".
        /// </summary>
        public static readonly ValueKey<IGameEntity, IInteractSelected>
            InteractSelected = new ValueKey<IGameEntity, IInteractSelected>(nameof(InteractSelected));

        /// <summary>
        /// Reads the interaction zone as IInteractZone.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IInteractZone GetInteractZone(this IGameEntity entity) => entity.GetValue<IInteractZone>(InteractZone.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool TryGetInteractZone(this IGameEntity entity, out IInteractZone value) => entity.TryGetValue<IInteractZone>(InteractZone.Id, out value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void AddInteractZone(this IGameEntity entity, IInteractZone value) => entity.AddValue(InteractZone.Id, value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasInteractZone(this IGameEntity entity) => entity.HasValue(InteractZone.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool DelInteractZone(this IGameEntity entity) => entity.DelValue(InteractZone.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void SetInteractZone(this IGameEntity entity, IInteractZone value) => entity.SetValue(InteractZone.Id, value);

        /// <summary>
        /// Key for the interact zone, with nameof name "InteractZone".
        /// </summary>
        public static readonly ValueKey<IGameEntity, IInteractZone>
            InteractZone = new ValueKey<IGameEntity, IInteractZone>(nameof(InteractZone));

        /// <summary>
        /// Resolver and command are stored in two separate slots. The command slot below holds an
        /// ICommand&lt;PlayerIntent, float&gt;, and this class never invokes either one.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IPlayerIntentResolver GetPlayerIntentResolver(this IGameEntity entity) => entity.GetValue<IPlayerIntentResolver>(PlayerIntentResolver.Id);

        /// <summary>
        /// Try form for the resolver, returning the entity's bool.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool TryGetPlayerIntentResolver(this IGameEntity entity, out IPlayerIntentResolver value) => entity.TryGetValue<IPlayerIntentResolver>(PlayerIntentResolver.Id, out value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void AddPlayerIntentResolver(this IGameEntity entity, IPlayerIntentResolver value) => entity.AddValue(PlayerIntentResolver.Id, value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasPlayerIntentResolver(this IGameEntity entity) => entity.HasValue(PlayerIntentResolver.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool DelPlayerIntentResolver(this IGameEntity entity) => entity.DelValue(PlayerIntentResolver.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void SetPlayerIntentResolver(this IGameEntity entity, IPlayerIntentResolver value) => entity.SetValue(PlayerIntentResolver.Id, value);

        /// <summary>
        /// Key for the intent resolver, with nameof name "PlayerIntentResolver".
        /// </summary>
        public static readonly ValueKey<IGameEntity, IPlayerIntentResolver>
            PlayerIntentResolver = new ValueKey<IGameEntity, IPlayerIntentResolver>(nameof(PlayerIntentResolver));

        /// <summary>
        /// Stores a command object typed by two arguments, PlayerIntent and float. Only this exact
        /// generic shape fits, so a command with other type arguments needs another key.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ICommand<PlayerIntent, float> GetPlayerIntentCommand(this IGameEntity entity) => entity.GetValue<ICommand<PlayerIntent, float>>(PlayerIntentCommand.Id);

        /// <summary>
        /// Non-throwing read of the command object, using the same bool-plus-out contract.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool TryGetPlayerIntentCommand(this IGameEntity entity, out ICommand<PlayerIntent, float> value) => entity.TryGetValue<ICommand<PlayerIntent, float>>(PlayerIntentCommand.Id, out value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void AddPlayerIntentCommand(this IGameEntity entity, ICommand<PlayerIntent, float> value) => entity.AddValue(PlayerIntentCommand.Id, value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasPlayerIntentCommand(this IGameEntity entity) => entity.HasValue(PlayerIntentCommand.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool DelPlayerIntentCommand(this IGameEntity entity) => entity.DelValue(PlayerIntentCommand.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void SetPlayerIntentCommand(this IGameEntity entity, ICommand<PlayerIntent, float> value) => entity.SetValue(PlayerIntentCommand.Id, value);

        /// <summary>
        /// Key for the intent command, with nameof name "PlayerIntentCommand".
        /// </summary>
        public static readonly ValueKey<IGameEntity, ICommand<PlayerIntent, float>>
            PlayerIntentCommand = new ValueKey<IGameEntity, ICommand<PlayerIntent, float>>(nameof(PlayerIntentCommand));

        /// <summary>
        /// Holds a reactive variable that wraps a Transform reference, a separate key from the
        /// Transform slot above. Because the slot keeps the variable object, the referenced
        /// transform can change while the slot stays the same.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IReactiveVariable<UnityEngine.Transform> GetTransformStartPoint(this IGameEntity entity) => entity.GetValue<IReactiveVariable<UnityEngine.Transform>>(TransformStartPoint.Id);

        /// <summary>
        /// Try form, split over two lines only for width. The out value is the reactive wrapper,
        /// not the Transform inside it.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool TryGetTransformStartPoint(this IGameEntity entity, out IReactiveVariable<UnityEngine.Transform> value) =>
            entity.TryGetValue<IReactiveVariable<UnityEngine.Transform>>(TransformStartPoint.Id, out value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void AddTransformStartPoint(this IGameEntity entity, IReactiveVariable<UnityEngine.Transform> value) => entity.AddValue(TransformStartPoint.Id, value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasTransformStartPoint(this IGameEntity entity) => entity.HasValue(TransformStartPoint.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool DelTransformStartPoint(this IGameEntity entity) => entity.DelValue(TransformStartPoint.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void SetTransformStartPoint(this IGameEntity entity, IReactiveVariable<UnityEngine.Transform> value) => entity.SetValue(TransformStartPoint.Id, value);

        /// <summary>
        /// Key for the start-point variable, with nameof name "TransformStartPoint".
        /// </summary>
        public static readonly ValueKey<IGameEntity, IReactiveVariable<UnityEngine.Transform>>
            TransformStartPoint = new ValueKey<IGameEntity, IReactiveVariable<UnityEngine.Transform>>(nameof(TransformStartPoint));

        /// <summary>
        /// Stores a function object typed IFunction&lt;IGameEntity, bool&gt;. Only the declared
        /// generic shape fits, and this class stores and returns the object without ever calling
        /// it.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IFunction<IGameEntity, bool> GetRuntimeEntityFunction(this IGameEntity entity) => entity.GetValue<IFunction<IGameEntity, bool>>(RuntimeEntityFunction.Id);

        /// <summary>
        /// Try form of the function read. The signature is wrapped across lines, and the behaviour
        /// is the same bool-plus-out pattern.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool
            TryGetRuntimeEntityFunction(this IGameEntity entity, out IFunction<IGameEntity, bool> value) => entity.TryGetValue<IFunction<IGameEntity, bool>>(RuntimeEntityFunction.Id,
            out value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void AddRuntimeEntityFunction(this IGameEntity entity, IFunction<IGameEntity, bool> value) => entity.AddValue(RuntimeEntityFunction.Id, value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasRuntimeEntityFunction(this IGameEntity entity) => entity.HasValue(RuntimeEntityFunction.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool DelRuntimeEntityFunction(this IGameEntity entity) => entity.DelValue(RuntimeEntityFunction.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void SetRuntimeEntityFunction(this IGameEntity entity, IFunction<IGameEntity, bool> value) => entity.SetValue(RuntimeEntityFunction.Id, value);

        /// <summary>
        /// Key for the entity function, with nameof name "RuntimeEntityFunction".
        /// </summary>
        public static readonly ValueKey<IGameEntity, IFunction<IGameEntity, bool>>
            RuntimeEntityFunction = new ValueKey<IGameEntity, IFunction<IGameEntity, bool>>(nameof(RuntimeEntityFunction));

        /// <summary>
        /// As with GameObject, the type argument AiAttackState resolves to the AiAttackState type,
        /// while AiAttackState.Id in the argument is this class's key field of the same name.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static AiAttackState GetAiAttackState(this IGameEntity entity) => entity.GetValue<AiAttackState>(AiAttackState.Id);

        /// <summary>
        /// Same name split as the Get helper: the type argument names the AiAttackState type, and
        /// the Id comes from the key field.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool TryGetAiAttackState(this IGameEntity entity, out AiAttackState value) => entity.TryGetValue<AiAttackState>(AiAttackState.Id, out value);

        /// <summary>
        /// The parameter is the AiAttackState type, since a parameter's type is a type position.
        /// The key field with that name cannot appear there.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void AddAiAttackState(this IGameEntity entity, AiAttackState value) => entity.AddValue(AiAttackState.Id, value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasAiAttackState(this IGameEntity entity) => entity.HasValue(AiAttackState.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool DelAiAttackState(this IGameEntity entity) => entity.DelValue(AiAttackState.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void SetAiAttackState(this IGameEntity entity, AiAttackState value) => entity.SetValue(AiAttackState.Id, value);

        /// <summary>
        /// Key whose field name matches its value type's name. Its nameof name is "AiAttackState".
        /// </summary>
        public static readonly ValueKey<IGameEntity, AiAttackState>
            AiAttackState = new ValueKey<IGameEntity, AiAttackState>(nameof(AiAttackState));

        /// <summary>
        /// Reactive bool of the same type as SelectableSelected. The helpers here return the
        /// variable, so toggling goes through that object.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IReactiveVariable<bool> GetAiEnabled(this IGameEntity entity) => entity.GetValue<IReactiveVariable<bool>>(AiEnabled.Id);

        /// <summary>
        /// Try form for the enabled flag. A false return means the entity keeps no such slot, which
        /// is different from the flag being false.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool TryGetAiEnabled(this IGameEntity entity, out IReactiveVariable<bool> value) => entity.TryGetValue<IReactiveVariable<bool>>(AiEnabled.Id, out value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void AddAiEnabled(this IGameEntity entity, IReactiveVariable<bool> value) => entity.AddValue(AiEnabled.Id, value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasAiEnabled(this IGameEntity entity) => entity.HasValue(AiEnabled.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool DelAiEnabled(this IGameEntity entity) => entity.DelValue(AiEnabled.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void SetAiEnabled(this IGameEntity entity, IReactiveVariable<bool> value) => entity.SetValue(AiEnabled.Id, value);

        /// <summary>
        /// Key for the enabled flag, with nameof name "AiEnabled".
        /// </summary>
        public static readonly ValueKey<IGameEntity, IReactiveVariable<bool>>
            AiEnabled = new ValueKey<IGameEntity, IReactiveVariable<bool>>(nameof(AiEnabled));

        /// <summary>
        /// AiStoppingDistance, AiEnemyTargetRadius and AiCarryableStoppingDistance all hold
        /// IValue&lt;float&gt;. A crossed key compiles, and only the Id tells them apart. Their
        /// type is IValue rather than the IVariable used by the transform slots.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IValue<float> GetAiStoppingDistance(this IGameEntity entity) => entity.GetValue<IValue<float>>(AiStoppingDistance.Id);

        /// <summary>
        /// Returns the entity's bool. The out object supplies the distance through its own
        /// interface.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool TryGetAiStoppingDistance(this IGameEntity entity, out IValue<float> value) => entity.TryGetValue<IValue<float>>(AiStoppingDistance.Id, out value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void AddAiStoppingDistance(this IGameEntity entity, IValue<float> value) => entity.AddValue(AiStoppingDistance.Id, value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasAiStoppingDistance(this IGameEntity entity) => entity.HasValue(AiStoppingDistance.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool DelAiStoppingDistance(this IGameEntity entity) => entity.DelValue(AiStoppingDistance.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void SetAiStoppingDistance(this IGameEntity entity, IValue<float> value) => entity.SetValue(AiStoppingDistance.Id, value);

        /// <summary>
        /// Key for the stopping distance, with nameof name "AiStoppingDistance".
        /// </summary>
        public static readonly ValueKey<IGameEntity, IValue<float>>
            AiStoppingDistance = new ValueKey<IGameEntity, IValue<float>>(nameof(AiStoppingDistance));

        /// <summary>
        /// Reads the decision object typed by IDecisionVariable.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IDecisionVariable GetAiDecision(this IGameEntity entity) => entity.GetValue<IDecisionVariable>(AiDecision.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool TryGetAiDecision(this IGameEntity entity, out IDecisionVariable value) => entity.TryGetValue<IDecisionVariable>(AiDecision.Id, out value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void AddAiDecision(this IGameEntity entity, IDecisionVariable value) => entity.AddValue(AiDecision.Id, value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasAiDecision(this IGameEntity entity) => entity.HasValue(AiDecision.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool DelAiDecision(this IGameEntity entity) => entity.DelValue(AiDecision.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void SetAiDecision(this IGameEntity entity, IDecisionVariable value) => entity.SetValue(AiDecision.Id, value);

        /// <summary>
        /// Key for the decision variable, with nameof name "AiDecision".
        /// </summary>
        public static readonly ValueKey<IGameEntity, IDecisionVariable>
            AiDecision = new ValueKey<IGameEntity, IDecisionVariable>(nameof(AiDecision));

        /// <summary>
        /// IReactiveVariable&lt;AiRole&gt; uses AiRole as a type, while AiRole.Id resolves to the
        /// key field of the same name.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IReactiveVariable<AiRole> GetAiRole(this IGameEntity entity) => entity.GetValue<IReactiveVariable<AiRole>>(AiRole.Id);

        /// <summary>
        /// Try form for the role variable. The out value is the reactive wrapper around the role.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool TryGetAiRole(this IGameEntity entity, out IReactiveVariable<AiRole> value) => entity.TryGetValue<IReactiveVariable<AiRole>>(AiRole.Id, out value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void AddAiRole(this IGameEntity entity, IReactiveVariable<AiRole> value) => entity.AddValue(AiRole.Id, value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasAiRole(this IGameEntity entity) => entity.HasValue(AiRole.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool DelAiRole(this IGameEntity entity) => entity.DelValue(AiRole.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void SetAiRole(this IGameEntity entity, IReactiveVariable<AiRole> value) => entity.SetValue(AiRole.Id, value);

        /// <summary>
        /// Key whose field name matches the role type it wraps. Its nameof name is "AiRole".
        /// </summary>
        public static readonly ValueKey<IGameEntity, IReactiveVariable<AiRole>>
            AiRole = new ValueKey<IGameEntity, IReactiveVariable<AiRole>>(nameof(AiRole));

        /// <summary>
        /// Typed by the non-generic IRequest, unlike AiMoveRequest and AiRotateRequest, which carry
        /// a Vector3. A plan request therefore carries no payload through this slot.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IRequest GetAiGoapPlanRequest(this IGameEntity entity) => entity.GetValue<IRequest>(AiGoapPlanRequest.Id);

        /// <summary>
        /// Returns the entity's bool and passes the request object out on success.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool TryGetAiGoapPlanRequest(this IGameEntity entity, out IRequest value) => entity.TryGetValue<IRequest>(AiGoapPlanRequest.Id, out value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void AddAiGoapPlanRequest(this IGameEntity entity, IRequest value) => entity.AddValue(AiGoapPlanRequest.Id, value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasAiGoapPlanRequest(this IGameEntity entity) => entity.HasValue(AiGoapPlanRequest.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool DelAiGoapPlanRequest(this IGameEntity entity) => entity.DelValue(AiGoapPlanRequest.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void SetAiGoapPlanRequest(this IGameEntity entity, IRequest value) => entity.SetValue(AiGoapPlanRequest.Id, value);

        /// <summary>
        /// Key for the plan request, with nameof name "AiGoapPlanRequest".
        /// </summary>
        public static readonly ValueKey<IGameEntity, IRequest>
            AiGoapPlanRequest = new ValueKey<IGameEntity, IRequest>(nameof(AiGoapPlanRequest));

        /// <summary>
        /// Reads the IGoapActionListVariable object that holds the action list.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IGoapActionListVariable GetAiGoapActionList(this IGameEntity entity) => entity.GetValue<IGoapActionListVariable>(AiGoapActionList.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool TryGetAiGoapActionList(this IGameEntity entity, out IGoapActionListVariable value) => entity.TryGetValue<IGoapActionListVariable>(AiGoapActionList.Id, out value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void AddAiGoapActionList(this IGameEntity entity, IGoapActionListVariable value) => entity.AddValue(AiGoapActionList.Id, value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasAiGoapActionList(this IGameEntity entity) => entity.HasValue(AiGoapActionList.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool DelAiGoapActionList(this IGameEntity entity) => entity.DelValue(AiGoapActionList.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void SetAiGoapActionList(this IGameEntity entity, IGoapActionListVariable value) => entity.SetValue(AiGoapActionList.Id, value);

        /// <summary>
        /// Key for the action list, with nameof name "AiGoapActionList".
        /// </summary>
        public static readonly ValueKey<IGameEntity, IGoapActionListVariable>
            AiGoapActionList = new ValueKey<IGameEntity, IGoapActionListVariable>(nameof(AiGoapActionList));

        /// <summary>
        /// Stores an IBehaviourNodeCollection. This class only keeps the collection and never runs
        /// the nodes.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IBehaviourNodeCollection GetAiBtRunner(this IGameEntity entity) => entity.GetValue<IBehaviourNodeCollection>(AiBtRunner.Id);

        /// <summary>
        /// Try form for the node collection, returning the entity's bool.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool TryGetAiBtRunner(this IGameEntity entity, out IBehaviourNodeCollection value) => entity.TryGetValue<IBehaviourNodeCollection>(AiBtRunner.Id, out value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void AddAiBtRunner(this IGameEntity entity, IBehaviourNodeCollection value) => entity.AddValue(AiBtRunner.Id, value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasAiBtRunner(this IGameEntity entity) => entity.HasValue(AiBtRunner.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool DelAiBtRunner(this IGameEntity entity) => entity.DelValue(AiBtRunner.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void SetAiBtRunner(this IGameEntity entity, IBehaviourNodeCollection value) => entity.SetValue(AiBtRunner.Id, value);

        /// <summary>
        /// Key for the node collection, with nameof name "AiBtRunner".
        /// </summary>
        public static readonly ValueKey<IGameEntity, IBehaviourNodeCollection>
            AiBtRunner = new ValueKey<IGameEntity, IBehaviourNodeCollection>(nameof(AiBtRunner));

        /// <summary>
        /// AiMoveRequest and AiRotateRequest both hold IRequest&lt;Vector3&gt;. Swapping the keys
        /// would compile and send a position to the wrong request.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IRequest<Vector3> GetAiMoveRequest(this IGameEntity entity) => entity.GetValue<IRequest<Vector3>>(AiMoveRequest.Id);

        /// <summary>
        /// Non-throwing read of the move request, using the same bool-plus-out pattern.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool TryGetAiMoveRequest(this IGameEntity entity, out IRequest<Vector3> value) => entity.TryGetValue<IRequest<Vector3>>(AiMoveRequest.Id, out value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void AddAiMoveRequest(this IGameEntity entity, IRequest<Vector3> value) => entity.AddValue(AiMoveRequest.Id, value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasAiMoveRequest(this IGameEntity entity) => entity.HasValue(AiMoveRequest.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool DelAiMoveRequest(this IGameEntity entity) => entity.DelValue(AiMoveRequest.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void SetAiMoveRequest(this IGameEntity entity, IRequest<Vector3> value) => entity.SetValue(AiMoveRequest.Id, value);

        /// <summary>
        /// Key for the move request, with nameof name "AiMoveRequest".
        /// </summary>
        public static readonly ValueKey<IGameEntity, IRequest<Vector3>>
            AiMoveRequest = new ValueKey<IGameEntity, IRequest<Vector3>>(nameof(AiMoveRequest));

        /// <summary>
        /// Rotate request under its own Id. Its Vector3 payload type matches the move request, so
        /// only the key separates the two.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IRequest<Vector3> GetAiRotateRequest(this IGameEntity entity) => entity.GetValue<IRequest<Vector3>>(AiRotateRequest.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool TryGetAiRotateRequest(this IGameEntity entity, out IRequest<Vector3> value) => entity.TryGetValue<IRequest<Vector3>>(AiRotateRequest.Id, out value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void AddAiRotateRequest(this IGameEntity entity, IRequest<Vector3> value) => entity.AddValue(AiRotateRequest.Id, value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasAiRotateRequest(this IGameEntity entity) => entity.HasValue(AiRotateRequest.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool DelAiRotateRequest(this IGameEntity entity) => entity.DelValue(AiRotateRequest.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void SetAiRotateRequest(this IGameEntity entity, IRequest<Vector3> value) => entity.SetValue(AiRotateRequest.Id, value);

        /// <summary>
        /// Key for the rotate request, with nameof name "AiRotateRequest".
        /// </summary>
        public static readonly ValueKey<IGameEntity, IRequest<Vector3>>
            AiRotateRequest = new ValueKey<IGameEntity, IRequest<Vector3>>(nameof(AiRotateRequest));

        /// <summary>
        /// AiEnemyTarget and AiCarryableTarget both hold IReactiveVariable&lt;IGameEntity&gt;. Each
        /// slot keeps a wrapper whose inner entity can change while the wrapper stays in place.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IReactiveVariable<IGameEntity> GetAiEnemyTarget(this IGameEntity entity) => entity.GetValue<IReactiveVariable<IGameEntity>>(AiEnemyTarget.Id);

        /// <summary>
        /// Try form for the enemy target. True means the wrapper exists, whatever entity it
        /// currently points to.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool TryGetAiEnemyTarget(this IGameEntity entity, out IReactiveVariable<IGameEntity> value) => entity.TryGetValue<IReactiveVariable<IGameEntity>>(AiEnemyTarget.Id, out value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void AddAiEnemyTarget(this IGameEntity entity, IReactiveVariable<IGameEntity> value) => entity.AddValue(AiEnemyTarget.Id, value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasAiEnemyTarget(this IGameEntity entity) => entity.HasValue(AiEnemyTarget.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool DelAiEnemyTarget(this IGameEntity entity) => entity.DelValue(AiEnemyTarget.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void SetAiEnemyTarget(this IGameEntity entity, IReactiveVariable<IGameEntity> value) => entity.SetValue(AiEnemyTarget.Id, value);

        /// <summary>
        /// Key for the enemy target, with nameof name "AiEnemyTarget".
        /// </summary>
        public static readonly ValueKey<IGameEntity, IReactiveVariable<IGameEntity>>
            AiEnemyTarget = new ValueKey<IGameEntity, IReactiveVariable<IGameEntity>>(nameof(AiEnemyTarget));

        /// <summary>
        /// Radius value under its own Id, the same IValue&lt;float&gt; type as the two stopping
        /// distances.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IValue<float> GetAiEnemyTargetRadius(this IGameEntity entity) => entity.GetValue<IValue<float>>(AiEnemyTargetRadius.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool TryGetAiEnemyTargetRadius(this IGameEntity entity, out IValue<float> value) => entity.TryGetValue<IValue<float>>(AiEnemyTargetRadius.Id, out value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void AddAiEnemyTargetRadius(this IGameEntity entity, IValue<float> value) => entity.AddValue(AiEnemyTargetRadius.Id, value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasAiEnemyTargetRadius(this IGameEntity entity) => entity.HasValue(AiEnemyTargetRadius.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool DelAiEnemyTargetRadius(this IGameEntity entity) => entity.DelValue(AiEnemyTargetRadius.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void SetAiEnemyTargetRadius(this IGameEntity entity, IValue<float> value) => entity.SetValue(AiEnemyTargetRadius.Id, value);

        /// <summary>
        /// Key for the target radius, with nameof name "AiEnemyTargetRadius".
        /// </summary>
        public static readonly ValueKey<IGameEntity, IValue<float>>
            AiEnemyTargetRadius = new ValueKey<IGameEntity, IValue<float>>(nameof(AiEnemyTargetRadius));

        /// <summary>
        /// Second reactive entity reference, kept apart from AiEnemyTarget so the same entity can
        /// point at an enemy and a carryable at once.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IReactiveVariable<IGameEntity> GetAiCarryableTarget(this IGameEntity entity) => entity.GetValue<IReactiveVariable<IGameEntity>>(AiCarryableTarget.Id);

        /// <summary>
        /// Try form for the carryable target, returning the entity's bool.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool TryGetAiCarryableTarget(this IGameEntity entity, out IReactiveVariable<IGameEntity> value) => entity.TryGetValue<IReactiveVariable<IGameEntity>>(AiCarryableTarget.Id, out value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void AddAiCarryableTarget(this IGameEntity entity, IReactiveVariable<IGameEntity> value) => entity.AddValue(AiCarryableTarget.Id, value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasAiCarryableTarget(this IGameEntity entity) => entity.HasValue(AiCarryableTarget.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool DelAiCarryableTarget(this IGameEntity entity) => entity.DelValue(AiCarryableTarget.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void SetAiCarryableTarget(this IGameEntity entity, IReactiveVariable<IGameEntity> value) => entity.SetValue(AiCarryableTarget.Id, value);

        /// <summary>
        /// Key for the carryable target, with nameof name "AiCarryableTarget".
        /// </summary>
        public static readonly ValueKey<IGameEntity, IReactiveVariable<IGameEntity>>
            AiCarryableTarget = new ValueKey<IGameEntity, IReactiveVariable<IGameEntity>>(nameof(AiCarryableTarget));

        /// <summary>
        /// Separate stopping distance for carryables. It is not the AiStoppingDistance slot, though
        /// both are IValue&lt;float&gt;.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IValue<float> GetAiCarryableStoppingDistance(this IGameEntity entity) => entity.GetValue<IValue<float>>(AiCarryableStoppingDistance.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool TryGetAiCarryableStoppingDistance(this IGameEntity entity, out IValue<float> value) => entity.TryGetValue<IValue<float>>(AiCarryableStoppingDistance.Id, out value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void AddAiCarryableStoppingDistance(this IGameEntity entity, IValue<float> value) => entity.AddValue(AiCarryableStoppingDistance.Id, value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasAiCarryableStoppingDistance(this IGameEntity entity) => entity.HasValue(AiCarryableStoppingDistance.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool DelAiCarryableStoppingDistance(this IGameEntity entity) => entity.DelValue(AiCarryableStoppingDistance.Id);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void SetAiCarryableStoppingDistance(this IGameEntity entity, IValue<float> value) => entity.SetValue(AiCarryableStoppingDistance.Id, value);

        /// <summary>
        /// Key for the carryable stopping distance, with nameof name "AiCarryableStoppingDistance".
        /// </summary>
        public static readonly ValueKey<IGameEntity, IValue<float>>
            AiCarryableStoppingDistance = new ValueKey<IGameEntity, IValue<float>>(nameof(AiCarryableStoppingDistance));

        /// <summary>
        /// Tag check through HasTag with the Damageable key's Id. No value is read, and the answer
        /// is only whether the entity reports the tag.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasDamageableTag(this IGameEntity entity) => entity.HasTag(Damageable.Id);

        /// <summary>
        /// Unlike the value Add helpers, which return nothing, this returns the bool from the
        /// entity's AddTag, so a caller can tell whether the entity reported adding the tag.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool AddDamageableTag(this IGameEntity entity) => entity.AddTag(Damageable.Id);

        /// <summary>
        /// Removes the Damageable tag through DelTag and passes the entity's bool back unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool DelDamageableTag(this IGameEntity entity) => entity.DelTag(Damageable.Id);
    }
#endregion
}
