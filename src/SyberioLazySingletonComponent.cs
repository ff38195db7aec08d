using UnityEngine;

/// <summary>
/// Singleton found on first use: the component in the scene, or else a new object holding it that
/// is kept across scene loads.
/// </summary>
public class SyberioLazySingletonComponent<T> : SyberioExplicitSingletonComponent<T> where T : MonoBehaviour
{
    public static new T Instance
    {
        get
        {
            if (!InstanceExists)
            {
                T found = FindObjectOfType(typeof(T)) as T;
                if (null == found)
                {
                    GameObject holder = new GameObject(typeof(T).Name);
                    DontDestroyOnLoad(holder);
                    found = holder.AddComponent<T>();
                }

                SyberioExplicitSingletonComponent<T>.Instance = found;
            }

            return SyberioExplicitSingletonComponent<T>.Instance;
        }
    }
}
