/*
 * Play session phases; the lava rule sets Respawn when it sends a player back to start.
 */
namespace Game.LetsPlay
{
	public enum PlaySessionState
	{
		Waiting = 0,
		Starting,
		Playing,
		Respawn,
		Completed,
		Canceled,
	}
}
