using Atomic.Entities;

namespace Game.LetsPlay
{
	/// <summary>
	/// The play session entity: its players, views, complete condition and state (see
	/// PlaySessionElementsAPI).
	/// </summary>
	public interface IPlaySessionContext : IEntity
	{
	}
}
