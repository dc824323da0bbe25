/*
 * Wires AI execution into an entity. It registers one sequence runner, ticks it on each fixed step
 * while AI is enabled, builds the name-to-node map for four plan actions, and hands that map to an
 * ActionsExecuteBehaviour, which fills the runner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Atomic.Entities;
using Modules.BehaviourTree;
using UnityEngine;

namespace AtomicEntities.GameEntity.Elements
{
    [Serializable]
    public sealed class AiActionInstaller
    {
        [TextArea]
        [SerializeField] private string _info = "Список доступных действия для плана и runner BT";

        private string[] Actions => _actions.Keys.ToArray();
        private readonly Dictionary<string, IBehaviourNode> _actions = new();

        private BehaviourNodeSequence _btRunner = new();

        public void Install(AtomicEntities.GameEntity.Core.IGameEntity entity)
        {
            // The runner is added before the behaviour so that ActionsExecuteBehaviour.Init can
            // fetch it.
            entity.AddAiBtRunner(_btRunner);
            entity.WhenFixedTick(dt =>
            {
                // With AI off, the runner is aborted and movement and rotation are zeroed instead
                // of running a step.
                if (entity.GetAiEnabled().Value == false)
                {
                    _btRunner.Abort();
                    AiAttackState.StopRequests(entity);
                    return;
                }

                _btRunner.Run(dt);
            });
            // Keys must equal the plan actions' Name values. TryAdd keeps the first node for each
            // name, so installing twice leaves the earlier nodes in place.
            _actions.TryAdd("MoveToCarryableAction", new MoveToCarryableNode(entity));
            _actions.TryAdd("PickupCarryableAction", new PickupCarryableNode(entity));
            _actions.TryAdd("AttackPlayerAction", new AttackPlayerNode(entity));
            _actions.TryAdd("IdleAction", new IdleNode(entity));

            entity.AddBehaviour(new ActionsExecuteBehaviour(_actions));
        }
    }
}
