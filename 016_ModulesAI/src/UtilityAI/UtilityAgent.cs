/*
 * Picks one choice from scored decisions. On every Evaluate, a UtilityAgent made by its Builder
 * asks each decision for a score and stores null where one cannot score. It hands that list to
 * MaxStrategy, which returns the index of the highest score. The entry at that index gives the
 * choice, and -1 means no decision was available.
 */
using System.Collections.Generic;

namespace Modules.UtilityAI
{
    public interface IUtilityAgent<T>
    {
        /// <summary>False when no decision can be scored; the choice is then left as it was.</summary>
        bool Evaluate(out T choice);
    }

    /// <summary>The highest score wins; of equal scores the first added.</summary>
    public sealed class MaxStrategy
    {
        /// <summary>The index of the chosen score, or -1 for none; unavailable ones are null.</summary>
        public static MaxStrategy Default { get; } = new();

        public int Choose(IReadOnlyList<double?> scores)
        {
            var best = -1;
            for (var i = 0; i < scores.Count; i++)
                if (scores[i].HasValue && (best < 0 || scores[i] > scores[best])) best = i;
            return best;
        }
    }

    public sealed class UtilityAgent<T> : IUtilityAgent<T>
    {
        private readonly MaxStrategy _strategy;
        private readonly List<(T choice, Decision decision)> _decisions;
        /// <summary>
        /// One list is reused across calls and cleared at each Evaluate, so index i always lines up
        /// with _decisions[i] for the strategy's answer.
        /// </summary>
        private readonly List<double?> _scores = new();

        private UtilityAgent(MaxStrategy strategy, List<(T, Decision)> decisions)
        {
            _strategy = strategy;
            _decisions = decisions;
        }

        public bool Evaluate(out T choice)
        {
            _scores.Clear();
            foreach (var (_, decision) in _decisions)
                _scores.Add(decision.TryScore(out var score) ? score : null);

            var index = _strategy.Choose(_scores);
            choice = index < 0 ? default : _decisions[index].choice;
            return index >= 0;
        }

        public sealed class Builder
        {
            private MaxStrategy _strategy;
            private readonly List<(T, Decision)> _decisions = new();

            public Builder SetStrategy(MaxStrategy strategy)
            {
                _strategy = strategy;
                return this;
            }

            public Builder AddDecision(T choice, Decision decision)
            {
                _decisions.Add((choice, decision));
                return this;
            }

            /// <summary>
            /// The builder's own list is handed over, not copied, so AddDecision after Build also
            /// adds to the built agent.
            /// </summary>
            public IUtilityAgent<T> Build() => new UtilityAgent<T>(_strategy, _decisions);
        }
    }
}
