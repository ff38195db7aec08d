using UnityEngine;

/// <summary>
/// One point of a SyberioPath, placed as a child of the path object.
/// </summary>
public class SyberioPathNode : MonoBehaviour
{
    /// <summary>
    /// AI cars fire a boost while heading for a node marked with this.
    /// </summary>
    public bool isAIBoostNode = false;
}
