// Stand-in for the Unity engine (UnityEngine.Events: UnityEvent and UnityAction), written for this project.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events;

public delegate void UnityAction();
public delegate void UnityAction<T0>(T0 arg0);
public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

/// <summary>Listeners are kept in order. Instantiate copies them (a listener whose target is an Object inside the
/// cloned hierarchy is re-bound to the clone), as Unity does for listeners wired in the editor.</summary>
[Serializable]
public abstract class UnityEventBase
{
    [NonSerialized] internal List<Delegate> m_Calls = new List<Delegate>();

    internal UnityEventBase CloneRemapped(IDictionary<object, object> map)
    {
        var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
        foreach (Delegate d in m_Calls)
            copy.m_Calls.Add(d.Target is Object o && map.TryGetValue(o, out object clone) ? Delegate.CreateDelegate(d.GetType(), clone, d.Method) : d);
        return copy;
    }
}

[Serializable]
public class UnityEvent : UnityEventBase
{
    public void AddListener(UnityAction call) => m_Calls.Add(call);
    public void Invoke() { foreach (UnityAction a in m_Calls.ToArray()) a(); }
}

[Serializable]
public class UnityEvent<T0> : UnityEventBase
{
    public void AddListener(UnityAction<T0> call) => m_Calls.Add(call);
    public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in m_Calls.ToArray()) a(arg0); }
}
