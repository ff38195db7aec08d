// Stand-in for the steering library's SteeringEvent<T>: the argument type of SteeringEventHandler<T>; nothing raises one here.
namespace UnitySteer.Helpers
{
	public class SteeringEvent<T>
	{
	}
}
