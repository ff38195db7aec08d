using UnityEngine;

/// <summary>
/// Singleton that is set by hand: the component does not register itself, so Instance stays null
/// until its owner assigns it.
/// </summary>
public class SyberioExplicitSingletonComponent<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance = null;

    public static T Instance
    {
        get { return instance; }
        set { instance = value; }
    }

    /// <summary>
    /// False once the instance has been destroyed, for example by a scene load.
    /// </summary>
    public static bool InstanceExists
    {
        get { return null != instance; }
    }
}
