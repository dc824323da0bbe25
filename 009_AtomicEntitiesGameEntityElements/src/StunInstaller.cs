/*
 * Serves as the entity's stun component: a flag set through SetStun and a condition expression
 * that holds a callback returning false while stunned.
 */
using Atomic.Elements;
using AtomicEntities.GameEntity.Core;

namespace AtomicEntities.GameEntity.Elements
{
	public sealed class StunInstaller : SceneGameEntityInstaller, IStun
	{
		public IExpression<bool> Condition { get; private set; } = new AndExpression();

		private bool _isStunned;
		public bool IsStunned => _isStunned;
		private bool ConditionMet() => !_isStunned;

		public override void Install(IGameEntity entity)
		{
			Condition.Add(ConditionMet);
			entity.AddStun(this);
		}

		public void SetStun(bool value)
		{
			_isStunned = value;
		}
	}
}
