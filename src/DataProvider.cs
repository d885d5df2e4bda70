using System;
using UnityEngine;

/// <summary>
/// A bool source set in the inspector: a method by name on the target object's components that
/// takes nothing and returns bool. With no target it answers true.
/// </summary>
[Serializable]
public class DataProvider
{
    [SerializeField]
    private GameObject target;

    [SerializeField]
    private string method = string.Empty;

    public bool Invoke()
    {
        if (target == null || string.IsNullOrEmpty(method))
        {
            return true;
        }
        foreach (MonoBehaviour behaviour in target.GetComponents<MonoBehaviour>())
        {
            System.Reflection.MethodInfo info = behaviour.GetType().GetMethod(method, Type.EmptyTypes);
            if (info != null && info.ReturnType == typeof(bool))
            {
                return (bool)info.Invoke(behaviour, null);
            }
        }
        return true;
    }
}
