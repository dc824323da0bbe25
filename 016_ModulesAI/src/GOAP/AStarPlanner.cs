using System.Collections.Generic;

namespace Modules.GOAP
{
    /// <summary>
    /// A* search back from the goal: each step takes an action whose effects meet some of the
    /// facts still needed and contradict none, and its preconditions join the needed facts; a
    /// plan is found when the world holds all of them. The estimate counts the needed facts the
    /// world lacks. A plan has one to maxPlanDepth actions; of equal totals the first found wins.
    /// </summary>
    public sealed class AStarPlanner
    {
        private readonly int _maxPlanDepth;

        public AStarPlanner(int maxPlanDepth)
        {
            _maxPlanDepth = maxPlanDepth;
        }

        private sealed class Node
        {
            public LocalState Needed;
            public Node Next;
            public IAction Action;
            public float Cost;
            public float Estimate;
            public int Depth;
        }

        public bool Plan(LocalState world, LocalState goal, IReadOnlyList<IAction> actions, List<IAction> plan)
        {
            var open = new List<Node> { new Node { Needed = goal } };
            while (open.Count > 0)
            {
                var best = 0;
                for (var i = 1; i < open.Count; i++)
                    if (open[i].Estimate < open[best].Estimate) best = i;
                var node = open[best];
                open.RemoveAt(best);

                if (node.Depth > 0 && world.Satisfies(node.Needed))
                {
                    for (var step = node; step.Action != null; step = step.Next) plan.Add(step.Action);
                    return true;
                }

                if (node.Depth >= _maxPlanDepth) continue;
                foreach (var action in actions)
                {
                    if (!node.Needed.TryRegress(action.Effects, action.Preconditions, out var needed)) continue;
                    var cost = node.Cost + action.GetCost();
                    open.Add(new Node
                    {
                        Needed = needed, Next = node, Action = action, Cost = cost,
                        Estimate = cost + world.CountUnsatisfied(needed), Depth = node.Depth + 1
                    });
                }
            }

            return false;
        }
    }
}
