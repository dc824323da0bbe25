using System.Runtime.CompilerServices;
using Atomic.Elements;
using AtomicEntities.GameEntity.Core;
using AtomicEntities.GameEntity.Elements;
using AtomicEntities.PlayerContext.Core;
using Solbetor.ExtCamera;
using Solbetor.ExtInput;

namespace AtomicEntities.PlayerContext.Elements
{
    /// <summary>
    /// Typed accessors for the context's value store. Each value is stored and looked up by a type
    /// key, so one type holds only one value.
    /// </summary>
    public static class PlayerContextElementsAPI
    {
        //──────────────────────────────────────────────

        public static void AddPlayerInputCondition(this IPlayerContext context, IExpression<bool> condition)
        {
            // Setting a value under a type key replaces whatever was stored under that key before.
            context.SetValue(typeof(IExpression<bool>), condition);
        }
        
        public static void AddCameraInputCondition(this IPlayerContext context,IExpression<bool> condition)
        {
            context.SetValue(typeof(IExpression<bool>), condition);
        }
        
        /// <summary>
        /// The in modifier only avoids a copy at the call. The stored value is whatever SetValue
        /// keeps.
        /// </summary>
        public static void AddPlayerInput(this IPlayerContext context,in YuInPlayerInput input)
        {
            context.SetValue(typeof(YuInPlayerInput), input);
        }
        
        public static void AddPlayerModel(this IPlayerContext context,in IGameEntity model)
        {
            context.SetValue(typeof(IGameEntity), model);
        }
        
        public static void AddCameraManager(this IPlayerContext context,in YuCaCameraManager cameraManager)
        {
            context.SetValue(typeof(YuCaCameraManager), cameraManager);
        }

        public static void AddMountableCommand(this IPlayerContext context, in ICommand<IMountable> mountableCommand)
        {
            context.SetValue(typeof(ICommand<IMountable>), mountableCommand);
        }
        
        public static void AddMountableProcessCommand(this IPlayerContext context, ICommand<IMountableProcess> mountableProcessCommand)
        {
            context.SetValue(typeof(ICommand<IMountableProcess>), mountableProcessCommand);
        }
        
        //──────────────────────────────────────────────

        // ~LocalContext 초기화 과정에서 반드시 설정되어있음
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IExpression<bool> GetPlayerInputCondition(this IPlayerContext context)
        {
            // The lookup uses the same key as the matching Add method, so the setter must have run
            // before Init reads this.
            return context.Get<IExpression<bool>>(typeof(IExpression<bool>));
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IExpression<bool> GetCameraInputCondition(this IPlayerContext context)
        {
            return context.Get<IExpression<bool>>(typeof(IExpression<bool>));
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static YuInPlayerInput GetPlayerInput(this IPlayerContext context)
        {
            return context.Get<YuInPlayerInput>(typeof(YuInPlayerInput));
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IGameEntity GetGameEntity(this IPlayerContext context)
        {
            // Filled by AddPlayerModel. The name differs, but the key is the same IGameEntity
            // type.
            return context.Get<IGameEntity>(typeof(IGameEntity));
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static YuCaCameraManager GetCameraManager(this IPlayerContext context)
        {
            return context.Get<YuCaCameraManager>(typeof(YuCaCameraManager));
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ICommand<IMountable> GetMountableCommand(this IPlayerContext context)
        {
            return context.Get<ICommand<IMountable>>(typeof(ICommand<IMountable>));
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ICommand<IMountableProcess> GetMountableProcessCommand(this IPlayerContext context)
        {
            return context.Get<ICommand<IMountableProcess>>(typeof(ICommand<IMountableProcess>));
        }
    }
}
