/*
 * Generic lazy singleton. The first read of Instance builds T with its parameterless constructor.
 * The second null check inside the lock stops two threads that both passed the first check from
 * each creating an instance. Each closed type T gets its own _instance and _lock.
 */
using UnityEngine;

public class Singleton<T> where T : class, new()
{
    private static readonly object _lock = new object();
    private static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                lock (_lock)
                {
                    if (_instance == null)
                        _instance = new T();
                }
            }

            return _instance;
        }
    }
}
