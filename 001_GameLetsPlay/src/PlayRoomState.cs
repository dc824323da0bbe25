/*
 * Phases of a play room: waiting, joining, starting and playing.
 */
namespace Game.LetsPlay
{
	public enum PlayRoomState
	{
		Waiting = 0,
		Joining,
		Starting,
		Playing,
	}
}
