// Stand-in for the Unity engine (headless): UnityEvents with runtime and persistent (prefab)
// listeners, and the EventSystems types the scripts name.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    /// <summary>A listener set in the editor: a method by name on the target object's components.</summary>
    public class PersistentCall
    {
        public Object target;
        public string method;
        public bool hasArgument;
        public object argument;

        internal void Invoke(object[] eventArgs)
        {
            GameObject go = target as GameObject;
            // Unlike Unity, which calls the method on the target object itself, a component target
            // is widened here to its GameObject, and the first public instance method of that name
            // with fitting parameters on any of its components runs.
            if (go == null && target is Component) go = ((Component)target).gameObject;
            if (go == null) return;
            foreach (Component c in go.components.ToArray())
            {
                foreach (MethodInfo m in c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
                {
                    if (m.Name != method) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    object[] args;
                    if (hasArgument && ps.Length == 1) args = new object[] { Argument(ps[0].ParameterType) };
                    else if (!hasArgument && ps.Length == 0) args = new object[0];
                    else if (!hasArgument && ps.Length == eventArgs.Length) args = eventArgs;
                    else continue;
                    try { m.Invoke(c, args); }
                    catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
                    return;
                }
            }
            Debug.LogError("Listener " + method + " not found on " + go.name);
        }

        object Argument(Type type)
        {
            if (argument == null || type.IsInstanceOfType(argument)) return argument;
            GameObject go = argument as GameObject;
            if (go != null && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            if (type.IsEnum) return Enum.ToObject(type, argument);
            return Convert.ChangeType(argument, type, System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        internal List<PersistentCall> persistentCalls = new List<PersistentCall>();

        public int GetPersistentEventCount() { return persistentCalls.Count; }
        public string GetPersistentMethodName(int index) { return persistentCalls[index].method; }

        protected void InvokePersistent(params object[] args)
        {
            foreach (PersistentCall call in persistentCalls.ToArray()) call.Invoke(args);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) { calls.Add(call); }
        public void RemoveListener(UnityAction call) { calls.Remove(call); }
        public void RemoveAllListeners() { calls.Clear(); }

        public void Invoke()
        {
            InvokePersistent();
            foreach (UnityAction a in calls.ToArray()) a();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { calls.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { calls.Remove(call); }
        public void RemoveAllListeners() { calls.Clear(); }

        public void Invoke(T0 arg0)
        {
            InvokePersistent(arg0);
            foreach (UnityAction<T0> a in calls.ToArray()) a(arg0);
        }
    }

    /// <summary>
    /// This stub gives the two- and three-argument events no RemoveAllListeners, which Unity
    /// provides for every UnityEvent.
    /// </summary>
    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        readonly List<UnityAction<T0, T1>> calls = new List<UnityAction<T0, T1>>();
        public void AddListener(UnityAction<T0, T1> call) { calls.Add(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { calls.Remove(call); }

        public void Invoke(T0 arg0, T1 arg1)
        {
            InvokePersistent(arg0, arg1);
            foreach (UnityAction<T0, T1> a in calls.ToArray()) a(arg0, arg1);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        readonly List<UnityAction<T0, T1, T2>> calls = new List<UnityAction<T0, T1, T2>>();
        public void AddListener(UnityAction<T0, T1, T2> call) { calls.Add(call); }
        public void RemoveListener(UnityAction<T0, T1, T2> call) { calls.Remove(call); }

        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            InvokePersistent(arg0, arg1, arg2);
            foreach (UnityAction<T0, T1, T2> a in calls.ToArray()) a(arg0, arg1, arg2);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class BaseEventData
    {
        public bool used;
        public void Use() { used = true; }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public InputButton button = InputButton.Left;
        public Vector2 position;
        public Vector2 pressPosition;
        public Vector2 delta;
        public int clickCount = 1;
        public GameObject pointerPress;
    }

    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }
}
