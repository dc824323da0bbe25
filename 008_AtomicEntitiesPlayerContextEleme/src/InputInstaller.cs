/*
 * Registers the input pieces in the context: AND conditions for player and camera input that other
 * behaviours add to, the default player input, and an InputBehaviour wrapping the serialized
 * entity behaviour, which may be left unassigned.
 */
using Atomic.Elements;
using AtomicEntities.PlayerContext.Core;
using UnityEngine;
using Solbetor.ExtInput;

namespace AtomicEntities.PlayerContext.Elements
{
    /// <summary>
    /// Context 의존성 주입용 Base InputInstaller
    /// </summary>
    public sealed class InputInstaller : ScenePlayerContextInstaller
    {
        [SerializeField] private BaseInputBehaviour _gameEntityBehaviour;

        public override void Install(IPlayerContext context)
        {
            context.AddPlayerInputCondition(new AndExpression(4));
            context.AddCameraInputCondition(new AndExpression(4));
            
            context.AddPlayerInput(YuInInput.PlayerDefault);
            context.AddBehaviour(new InputBehaviour(_gameEntityBehaviour));
        }
    }
}
