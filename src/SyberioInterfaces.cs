using UnityEngine;

/// <summary>
/// The values are +1 and -1, so a direction can be multiplied in as a sign.
/// </summary>
public enum FollowDirection
{
	Forward		= 1,
	Back		= -1
}

/// <summary>
/// The type parameter is the enum of collectable kinds the user accepts.
/// </summary>
public interface ISyberioCollectableUser<CollectableTypesEnumT>
{
	// Try to use the collectable. Return whether it was successfully used or not.
	bool UseCollectable ( CollectableTypesEnumT type );
	
	// Return whether the user wants the collectable to play a sound when collecting
	bool ShouldPlaySoundOnCollection { get; }
}

public interface ISyberioHomingMissileTarget
{
	/// <summary>
	/// Called when a homing missile picks this target. OnTargetedEnd ends that state.
	/// </summary>
	void OnTargeted();
	
	void OnTargetedEnd();
	
	/// <summary>
	/// This matches Component.transform, so a MonoBehaviour meets it without extra code.
	/// </summary>
	Transform transform { get; }
}

public struct mapReturnStruct
{
	public float outside;
	public Vector3 tangent;
}

// receiver of radar events
// implement this in your MonoBehaviour to become a radar receiver
public interface IRadarReceiver
{
	// your receiver was hit by a radar
	void OnRadarEnter (Collider other, Radar sender);
	// your receiver was out of bounds for the last hit radar
	void OnRadarExit (Collider other, Radar sender);
	// your receiver was hit by all preceding radars
	void OnRadarStay (Collider other, Radar sender);
}

/// <summary>
/// Interface for objects that participate in neuroevolution training.
/// </summary>
public interface ISyberioTrainable<T>
{
	/// <summary>
	/// Get the number of dimensions the current sample has.    
	/// </summary>    
	int DimensionCount { get; }
	
	/// <summary>
	/// Retrieve the name of a given dimension.
	/// </summary>
	/// <param name="index">Index of the dimension, between 0 and DimensionCount-1</param>
	/// <returns>Name of the dimension</returns>
	string GetDimensionName(int index);
	
	/// <summary>
	/// Retrieve the value of a given dimension.
	/// </summary>    
	/// <param name="index">Index of the dimension, between 0 and DimensionCount-1</param>
	/// <returns>Value of the dimension</returns>
	float GetDimension(int index);
	
	/// <summary>
	/// Set the value of a given dimension.
	/// </summary>    
	/// <param name="index">Index of the dimension, between 0 and DimensionCount-1</param>
	/// <param name="value">The value to set it to</param>
	void SetDimension(int index, float value);
	
	/// <summary>
	/// Notify of a first epoch, to let the implementation properly mutate
	/// to prepare for its competition against already mutated clones. 
	/// Obviously, randomness must be introduced at this stage.
	/// </summary>
	/// <param name="randomFactor">Range of randomness</param>
	void PrepareForFirstEpoch(float randomFactor);
	
	/// <summary>
	/// Notify of next epoch, to let the implementation cleanup and prepare
	/// for the next epoch.
	/// </summary>
	/// <param name="epoch">Next epoch's number.</param>
	void PrepareForNextEpoch(int epoch);
	
	/// <summary>
	/// Evaluate the current sample quality, save it if it's the best, and reset to a position where (supposedly) the next epoch can start.
	/// </summary>
	/// <returns>Running score of the current sample.</returns>
	float GetScore();
	
}
