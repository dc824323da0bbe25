using System.Collections.Generic;
using System.Linq;

namespace Modules.GOAP
{
    /// <summary>
    /// Named facts, each true or false; a fact that is not set counts as false.
    /// </summary>
    public sealed class LocalState
    {
        private readonly SortedDictionary<string, bool> _facts = new();

        public static LocalState Empty => new();

        public LocalState(params KeyValuePair<string, bool>[] facts)
        {
            foreach (var fact in facts) Modify(fact);
        }

        public static implicit operator LocalState(KeyValuePair<string, bool> fact) => new(fact);

        public void Modify(KeyValuePair<string, bool> fact) => _facts[fact.Key] = fact.Value;

        /// <summary>True when every fact of <paramref name="other"/> has the same value here.</summary>
        public bool Satisfies(LocalState other) => other._facts.All(f => Get(f.Key) == f.Value);

        public int CountUnsatisfied(LocalState other) => other._facts.Count(f => Get(f.Key) != f.Value);

        /// <summary>
        /// The facts still needed before an action, for this set of needed facts: false when the
        /// action's effects meet none of them or contradict one, or its preconditions contradict one.
        /// </summary>
        public bool TryRegress(LocalState effects, LocalState preconditions, out LocalState needed)
        {
            needed = null;
            var contributes = false;
            foreach (var effect in effects._facts)
            {
                if (!_facts.TryGetValue(effect.Key, out var value)) continue;
                if (value != effect.Value) return false;
                contributes = true;
            }

            if (!contributes) return false;
            needed = new LocalState(_facts.Where(f => !effects._facts.ContainsKey(f.Key)).ToArray());
            foreach (var fact in preconditions._facts)
            {
                if (needed._facts.TryGetValue(fact.Key, out var value) && value != fact.Value) return false;
                needed.Modify(fact);
            }

            return true;
        }

        private bool Get(string key) => _facts.TryGetValue(key, out var value) && value;
    }
}
