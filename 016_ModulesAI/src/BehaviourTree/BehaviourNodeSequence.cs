using System.Collections.Generic;

namespace Modules.BehaviourTree
{
    /// <summary>
    /// Runs its nodes in order: a success moves on to the next node in the same run, a failure
    /// ends the sequence, and the run after an end starts again from the first node. An empty
    /// sequence succeeds.
    /// </summary>
    public sealed class BehaviourNodeSequence : IBehaviourNode, IBehaviourNodeCollection
    {
        private readonly List<IBehaviourNode> _nodes = new();
        private int _current;

        public void Add(IBehaviourNode node) => _nodes.Add(node);

        /// <summary>Aborts the running node before the nodes are removed.</summary>
        public void Clear()
        {
            Abort();
            _nodes.Clear();
        }

        public void Abort()
        {
            if (_current < _nodes.Count) _nodes[_current].Abort();
            _current = 0;
        }

        public BehaviourResult Run(float deltaTime)
        {
            while (_current < _nodes.Count)
            {
                var result = _nodes[_current].Run(deltaTime);
                if (result == BehaviourResult.Running) return result;
                if (result == BehaviourResult.Failure)
                {
                    _current = 0;
                    return result;
                }

                _current++;
            }

            _current = 0;
            return BehaviourResult.Success;
        }
    }
}
