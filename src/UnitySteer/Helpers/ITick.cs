namespace UnitySteer.Helpers
{
	/// <summary>
	/// Underlying type for all event handlers in steering
	/// </summary>
	public delegate void SteeringEventHandler<T>(SteeringEvent<T> e);
	
	/// <summary>
	/// Implemented by classes that expose a Tick
	/// </summary>
	public interface ITick
	{
		/// <summary>
		/// Classes expose their Tick through this property.
		/// </summary>
		Tick Tick { get; }
	}
}
