/*
 * A GOAP action with fixed preconditions and effects, whose availability and cost come from
 * delegates called anew each time, so they can follow live state.
 */
using System;

namespace Modules.GOAP
{
    public class BaseAction : IAction
    {
        private readonly Func<bool> _condition;
        private readonly Func<float> _cost;

        public string Name { get; }
        public LocalState Preconditions { get; }
        public LocalState Effects { get; }

        public BaseAction(string name, LocalState preconditions, LocalState effects, Func<bool> condition, Func<float> cost)
        {
            Name = name;
            Preconditions = preconditions;
            Effects = effects;
            _condition = condition;
            _cost = cost;
        }

        /// <summary>
        /// GoapAgent drops unavailable actions before each plan, and the planner adds GetCost at
        /// each step.
        /// </summary>
        public bool IsAvailable() => _condition();
        public float GetCost() => _cost();
    }
}
