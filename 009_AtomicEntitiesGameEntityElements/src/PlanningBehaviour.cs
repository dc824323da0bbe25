/*
 * Turns the current AI decision into a GOAP action plan stored on the entity. It looks up the goal
 * for the decision in the shared goal table and asks the agent to decide. It then writes the
 * resulting actions, or clears the plan and zeroes the movement requests. Replanning happens when
 * FixedTick consumes a pending plan request and when the role changes while the behaviour is
 * enabled. Init must run before Enable, because the subscription uses the role fetched there.
 */
using System.Collections.Generic;
using AtomicEntities.GameEntity.Core;
using Atomic.Entities;
using Atomic.Elements;
using UnityEngine;
using Modules.GOAP;
using IAction = Modules.GOAP.IAction;

namespace AtomicEntities.GameEntity.Elements
{
    public sealed class PlanningBehaviour : IGameEntityInit, IGameEntityFixedTick, IGameEntityEnable, IGameEntityDisable
    {
        private readonly bool isDebugging = false;
        private readonly GoapAgent _goapAgent;

        private readonly Dictionary<AiTask, LocalState> _goals;

        private IReactiveValue<AiTask> _decision;
        private IRequest _planRequest;
        private IGoapActionListVariable _currentPlan;
        private IReactiveVariable<bool> _aiControllable;
        private IReactiveVariable<AiRole> _aiRole;
        private IRequest<Vector3> _moveRequest;
        private IRequest<Vector3> _rotateRequest;

        public PlanningBehaviour(GoapAgent goapAgent, Dictionary<AiTask, LocalState> goals)
        {
            _goapAgent = goapAgent;
            _goals = goals;
        }

        public void Init(IGameEntity entity)
        {
            _aiRole = GameEntityElementsAPI.GetAiRole(entity);
            _decision = GameEntityElementsAPI.GetAiDecision(entity);
            _planRequest = GameEntityElementsAPI.GetAiGoapPlanRequest(entity);
            _currentPlan = GameEntityElementsAPI.GetAiGoapActionList(entity);
            _moveRequest = GameEntityElementsAPI.GetAiMoveRequest(entity);
            _rotateRequest = GameEntityElementsAPI.GetAiRotateRequest(entity);
        }

        public void Enable(IGameEntity entity)
        {
            _aiRole.Subscribe(OnAiRoleChanged);
        }

        public void Disable(IGameEntity entity)
        {
            _aiRole.Unsubscribe(OnAiRoleChanged);
        }

        public void FixedTick(IGameEntity entity, float deltaTime)
        {
            // A plan is built only on a tick where a pending request is consumed.
            if (_planRequest.Consume()) MakePlan();
        }

        private void OnAiRoleChanged(AiRole obj)
        {
            MakePlan();
        }

        private void MakePlan()
        {
            var decision = _decision.Value;

            // Only Carryable, None and AttackPlayer have goals; any other decision clears the
            // plan.
            if (!_goals.TryGetValue(decision, out var goal))
            {
                ClearPlan();
                return;
            }

            var actions = new List<IAction>();

            var isRequestRefinement = true;
            // The goal and the refinement flag are passed by ref, and Decide fills the actions
            // list.
            if (_goapAgent.Decide(ref goal, actions, ref isRequestRefinement))
            {
                // A new list is assigned for each plan, so the old plan list is never modified.
                _currentPlan.Value = actions;
                if (isDebugging)
                {
                    Debug.Log($"!!!!!!!! New Actions for decision = {decision} !!!!!!!!");
                    foreach (var action in actions)
                        Debug.Log(action.Name ?? "");
                }
            }
            else
            {
                ClearPlan();
            }
        }

        /// <summary>
        /// Besides the empty plan, zero vectors are sent to both the move and rotate requests.
        /// </summary>
        private void ClearPlan()
        {
            _currentPlan.Value = new List<IAction>();
            _moveRequest.Invoke(Vector3.zero);
            _rotateRequest.Invoke(Vector3.zero);
        }
    }
}
