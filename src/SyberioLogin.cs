/*
 * A lazy singleton holding user and pass strings; Awake keeps its object across scene loads.
 */
using UnityEngine;

public class SyberioLogin : SyberioLazySingletonComponent<SyberioLogin> {
    public string user;
    public string pass;

	// Use this for initialization
	void Start () {
	}

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }
	private void LogIn(string s)
	{
		
	}
}
