/*
 * Lazy singleton: getInstance creates one T with its public parameterless constructor on first
 * call.
 */
using UnityEngine;

public class Singleton<T> where T : Singleton<T>, new()
{
    protected static T instance;
    
    static public T getInstance()
    {
        if (instance == null)
        {
            instance = new T();
        }
        
        return instance;
    }
}
