/*
 * Rebuilds the entity's behaviour-tree runner from its GOAP plan: each time the plan variable
 * publishes a list, the runner is cleared and refilled with the node registered under each
 * action's name, in plan order. Init must run before Enable, because Enable subscribes to the plan
 * variable that Init fetched.
 */
using System.Collections.Generic;
using Atomic.Elements;
using Atomic.Entities;
using AtomicEntities.GameEntity.Core;
using Modules.BehaviourTree;

namespace AtomicEntities.GameEntity.Elements
{
    public sealed class ActionsExecuteBehaviour : IGameEntityInit, IGameEntityEnable, IGameEntityDisable
    {
        private IReactiveVariable<List<Modules.GOAP.IAction>> _currentPlan;
        private IBehaviourNodeCollection _behaviourTree;
        /// <summary>
        /// Keyed by action Name; the caller's dictionary is stored by reference, not copied.
        /// </summary>
        private readonly Dictionary<string, IBehaviourNode> _nodes;

        public ActionsExecuteBehaviour(Dictionary<string, IBehaviourNode> nodes)
        {
            _nodes = nodes;
        }

        public void Init(AtomicEntities.GameEntity.Core.IGameEntity entity)
        {
            _currentPlan = entity.GetAiGoapActionList();
            _behaviourTree = entity.GetAiBtRunner();
        }

        public void Enable(AtomicEntities.GameEntity.Core.IGameEntity entity)
        {
            _currentPlan.Subscribe(OnPlanChanged);
        }

        public void Disable(AtomicEntities.GameEntity.Core.IGameEntity entity)
        {
            _currentPlan.Unsubscribe(OnPlanChanged);
        }

        private void OnPlanChanged(List<Modules.GOAP.IAction> plan)
        {
            // Clearing first means an empty plan leaves the runner with no nodes.
            _behaviourTree.Clear();
            var count = plan.Count;
            for (int i = 0; i < count; i++)
            {
                var currentAction = plan[i].Name;
                // An action name with no registered node throws KeyNotFoundException here, after
                // the runner has already been cleared.
                var newNode = _nodes[currentAction];
                _behaviourTree.Add(newNode);
            }
        }
    }
}
