using System.Collections.Generic;

namespace Modules.GOAP
{
    /// <summary>
    /// Plans with its planner over the actions that are available now, from the world state its
    /// sensors write.
    /// </summary>
    public sealed class GoapAgent
    {
        private readonly AStarPlanner _planner;
        private readonly List<IAction> _actions;
        private readonly List<ISensor> _sensors;
        private LocalState _worldState = LocalState.Empty;

        private GoapAgent(AStarPlanner planner, List<IAction> actions, List<ISensor> sensors)
        {
            _planner = planner;
            _actions = actions;
            _sensors = sensors;
        }

        /// <summary>
        /// Fills <paramref name="actions"/> with the cheapest plan to the goal. A requested
        /// refinement senses the world again first and is then marked done; otherwise the last
        /// sensed world is used.
        /// </summary>
        public bool Decide(ref LocalState goal, List<IAction> actions, ref bool isRequestRefinement)
        {
            if (isRequestRefinement)
            {
                _worldState = LocalState.Empty;
                foreach (var sensor in _sensors) sensor.Sense(_worldState);
                isRequestRefinement = false;
            }

            var available = _actions.FindAll(a => a.IsAvailable());
            return _planner.Plan(_worldState, goal, available, actions);
        }

        public sealed class Builder
        {
            private AStarPlanner _planner;
            private readonly List<IAction> _actions = new();
            private readonly List<ISensor> _sensors = new();

            public Builder SetPlanner(AStarPlanner planner)
            {
                _planner = planner;
                return this;
            }

            public Builder AddAction(IAction action)
            {
                _actions.Add(action);
                return this;
            }

            public Builder AddSensor(ISensor sensor)
            {
                _sensors.Add(sensor);
                return this;
            }

            public GoapAgent Build() => new(_planner, _actions, _sensors);
        }
    }
}
