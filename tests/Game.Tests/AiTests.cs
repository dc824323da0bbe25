/*
 * Tests the enemy AI end to end and also tests its three parts on their own. The scene test hosts
 * Noname_LetsPlay and advances frames through Run. It then checks the enemy's position, facing and
 * current GOAP plan, along with the log lines LogCapture collects, whose order shows how sensing,
 * utility decisions, plans and actions follow each other. The other tests build agents directly
 * from their builders: the GOAP A* planner with one sensor and scripted actions, a utility agent
 * under MaxStrategy, and a behaviour-tree sequence of scripted nodes that log their enable,
 * disable and abort calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AtomicEntities.GameEntity.Core;
using AtomicEntities.GameEntity.Elements;
using Modules.BehaviourTree;
using Modules.GOAP;
using Modules.UtilityAI;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The AI enemy of Noname_LetsPlay fetches its ball and throws it at the target station in its range.</summary>
    public class AiTests
    {
        /// <summary>
        /// The enemy is looked up by name on every use, so it is whatever object named Enemy exists
        /// at that moment.
        /// </summary>
        private static SceneGameEntity Enemy => GameObject.Find("Enemy").GetComponent<SceneGameEntity>();
        /// <summary>
        /// Action names are joined with ", ", so a one-step plan reads as just its name, for
        /// example "IdleAction".
        /// </summary>
        private static string Plan => string.Join(", ", Enemy.GetAiGoapActionList().Value.Select(a => a.Name));

        [Fact]
        public void EnemySensesDecidesAndPlansThenFetchesTheBallAndThrowsItAtTheTargetStation()
        {
            Run.Host("Noname_LetsPlay", 0);
            using var log = new LogCapture(); // after the last run's enemy let go of its ball
            Run.Frames(6);
            Assert.Equal("Ball", ((Component)Enemy.GetAiCarryableTarget().Value).name);
            Assert.Equal("Target", ((Component)Enemy.GetAiEnemyTarget().Value).name);
            Assert.Equal(12f, Enemy.GetAiEnemyTargetRadius().Value);

            Run.Frames(55);
            Assert.InRange(Enemy.transform.position.z, 32f, 33.5f);
            Assert.Contains("Enemy picks up the ball", log.Lines);

            Run.Frames(180);
            // The "Ball hits T" prefix keeps only the hit on the target station, and Take(4)
            // compares only the first fetch-and-throw cycle, because the enemy fetches the ball
            // again later.
            Assert.Equal(new[] { "Enemy picks up the ball", "Enemy throws the ball", "Ball hits Target", "Target is empty" },
                log.Lines.Where(l => l.StartsWith("Enemy picks") || l.StartsWith("Enemy throws") || l.StartsWith("Ball hits T") || l.StartsWith("Target")).Take(4));
            // A precision of 0 demands an exact match, so after the throw the enemy must face
            // exactly along world +z.
            Assert.Equal(0f, Vector3.Angle(Enemy.transform.forward, Vector3.forward), 0);
            // Only the first three plans are compared, because later replanning after the station
            // empties adds more lines.
            Assert.Equal(new[] { "Enemy plans [IdleAction]", "Enemy plans [PickupCarryableAction]", "Enemy plans [AttackPlayerAction]" },
                log.Lines.Where(l => l.StartsWith("Enemy plans")).Take(3));

            // The emptied station is no target: the enemy fetches the ball again, then stands idle.
            Run.Frames(200);
            // The position is sampled here and compared after 120 more frames, so together with
            // the IdleAction plan the test shows the enemy has stopped moving, not just that it is
            // passing through idle.
            var position = Enemy.transform.position;
            Run.Frames(120);
            Assert.Equal("IdleAction", Plan);
            Assert.Equal(position, Enemy.transform.position);
            // There is no Take here, so this pins every decision line of the whole run, and any
            // extra decision would fail the test.
            Assert.Equal(new[] { "Enemy decides Carryable", "Enemy decides AttackPlayer", "Enemy decides Carryable", "Enemy decides None" },
                log.Lines.Where(l => l.StartsWith("Enemy decides")));
        }

        /// <summary>
        /// Every fact in these tests is true-valued, so a state is defined just by which names it
        /// holds.
        /// </summary>
        private static KeyValuePair<string, bool> Fact(string name) => new(name, true);

        /// <summary>
        /// Builds an action with at most one precondition (a null pre gives an empty state) and
        /// exactly one effect; its availability and cost are fixed values wrapped in closures.
        /// </summary>
        private static IAction Act(string name, string pre, string effect, float cost, bool available = true) =>
            new BaseAction(name, pre == null ? LocalState.Empty : new LocalState(Fact(pre)), Fact(effect), () => available, () => cost);

        /// <summary>
        /// Plans from a world where the only sensor sets A toward the goal C, with the planner's
        /// depth capped. It returns the action names joined by commas, or null when Decide reports
        /// false.
        /// </summary>
        private static string Decide(int depth, params IAction[] actions)
        {
            var builder = new GoapAgent.Builder().SetPlanner(new AStarPlanner(maxPlanDepth: depth)).AddSensor(new BaseSensor(work: w => w.Modify(Fact("A"))));
            foreach (var action in actions) builder.AddAction(action);
            var goal = new LocalState(Fact("C"));
            var plan = new List<IAction>();
            var refine = true;
            return builder.Build().Decide(ref goal, plan, ref refine) ? string.Join(",", plan.Select(a => a.Name)) : null;
        }

        [Fact]
        public void PlannerFindsTheCheapestPlanWithinItsDepthOrNone()
        {
            // The chain AB then BC costs 1 + 1 = 2, which beats the direct AC at 3, so the
            // two-step plan wins.
            Assert.Equal("AB,BC", Decide(3, Act("AC", "A", "C", 3f), Act("BC", "B", "C", 1f), Act("AB", "A", "B", 1f)));
            // With AC at 1.5, the direct action is cheaper than the chain's 2.
            Assert.Equal("AC", Decide(3, Act("AC", "A", "C", 1.5f), Act("BC", "B", "C", 1f), Act("AB", "A", "B", 1f)));
            // X and Y have the same precondition, effect and cost, and the test expects the first
            // one added, X.
            Assert.Equal("X", Decide(3, Act("X", "A", "C", 1f), Act("Y", "A", "C", 1f)));
            // A depth of 1 cannot hold the two steps needed from A to C, so there is no plan.
            Assert.Null(Decide(1, Act("BC", "B", "C", 1f), Act("AB", "A", "B", 1f)));
            // AC is unavailable and nothing produces D, so C cannot be reached.
            Assert.Null(Decide(3, Act("AC", "A", "C", 1f, available: false), Act("DC", "D", "C", 1f)));
            // With no actions at all, no plan is found.
            Assert.Null(Decide(3));
        }

        [Fact]
        public void MaxStrategyTakesTheHighestAvailableScoreAndTheFirstOfEqualOnes()
        {
            // This consideration has the highest value, 1, but reports itself unavailable, so the
            // strategy must skip it.
            static bool Unavailable(out double value) { value = 1d; return false; }
            static bool Half(out double value) { value = 0.5d; return true; }
            var agent = new UtilityAgent<AiTask>.Builder().SetStrategy(MaxStrategy.Default)
                .AddDecision(AiTask.AttackPlayer, new Decision(new BaseConsideration(LinearCurve.Default, Unavailable)))
                .AddDecision(AiTask.Carryable, new Decision(new BaseConsideration(LinearCurve.Default, Half)))
                .AddDecision(AiTask.None, new Decision(0.5f)).Build();

            // The test expects Carryable: AttackPlayer drops out as unavailable, and of the equal
            // remaining scores the first one added wins over None.
            Assert.True(agent.Evaluate(out var task));
            Assert.Equal(AiTask.Carryable, task);
            // A utility agent with no decisions has nothing to pick, so Evaluate returns false.
            Assert.False(new UtilityAgent<AiTask>.Builder().SetStrategy(MaxStrategy.Default).Build().Evaluate(out _));
        }

        /// <summary>
        /// A test node that returns its scripted results in order, one per update. Dequeue throws
        /// on an empty queue, so a node must be given at least as many results as it will be
        /// updated.
        /// </summary>
        private sealed class Scripted : BehaviourNode
        {
            private readonly Queue<BehaviourResult> _results;
            private readonly List<string> _log;
            private readonly string _name;

            public Scripted(string name, List<string> log, params BehaviourResult[] results)
            {
                _name = name;
                _log = log;
                _results = new Queue<BehaviourResult>(results);
            }

            protected override BehaviourResult OnUpdate(float deltaTime) => _results.Dequeue();
            protected override void OnEnable() => _log.Add(_name + "+");
            protected override void OnDisable() => _log.Add(_name + "-");
            protected override void OnAbort() => _log.Add(_name + "!");
        }

        [Fact]
        public void SequenceMovesOnAfterSuccessRestartsAfterFailureAndAbortsTheRunningNode()
        {
            var log = new List<string>();
            var sequence = new BehaviourNodeSequence();
            sequence.Add(new Scripted("a", log, BehaviourResult.Success, BehaviourResult.Success, BehaviourResult.Success));
            sequence.Add(new Scripted("b", log, BehaviourResult.Failure, BehaviourResult.Running));

            // On the first run, a succeeds and the sequence moves on to b, which fails, so the
            // whole sequence fails and logs a+ a- b+ b-.
            Assert.Equal(BehaviourResult.Failure, sequence.Run(0.02f));
            // After a failure the sequence restarts from a; a succeeds again and b returns
            // Running, so b stays enabled.
            Assert.Equal(BehaviourResult.Running, sequence.Run(0.02f));
            sequence.Clear();
            // The test expects Abort to reach the running b even after Clear, which logs b! and
            // then b-.
            sequence.Abort();
            // A cleared sequence has no children to fail, so it reports Success. This is also why
            // a's third scripted result is never used.
            Assert.Equal(BehaviourResult.Success, sequence.Run(0.02f));
            Assert.Equal(new[] { "a+", "a-", "b+", "b-", "a+", "a-", "b+", "b!", "b-" }, log);
        }
    }
}
