// Stand-in for the steering library's Obstacle: the base of what a radar reports and a steering avoids.
namespace UnitySteer
{
	public class Obstacle
	{
	}
}
