using UnityEngine;

/// <summary>
/// GameObject helpers, in the global namespace so that "using UnityEngine;" is enough to see them.
/// </summary>
public static class SyberioGameObjectExtensions
{
    /// <summary>
    /// Shows or hides the renderers of the object and of its children.
    /// </summary>
    public static void SetVisible(this GameObject gameObject, bool visible)
    {
        foreach (Renderer r in gameObject.GetComponentsInChildren<Renderer>())
        {
            r.enabled = visible;
        }
    }

    public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component
    {
        T component = gameObject.GetComponent<T>();
        if (null == component)
        {
            component = gameObject.AddComponent<T>();
        }

        return component;
    }
}
