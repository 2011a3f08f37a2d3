// Stand-in for the Unity engine (MonoBehaviour lifecycle, coroutines, Invoke, Time, the frame loop), written for this project.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

namespace UnityEngine;

public class MonoBehaviour : Behaviour
{
    [NonSerialized] internal bool m_Awoken, m_EnabledCalled, m_Started;
    [NonSerialized] internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();
    [NonSerialized] static readonly Dictionary<(Type, string), MethodInfo> s_Magic = new Dictionary<(Type, string), MethodInfo>();

    internal void SetLive(bool live)
    {
        if (!live)
        {
            SetEnabledState(false);
            StopAllCoroutines();
            return;
        }
        if (!m_Awoken)
        {
            m_Awoken = true;
            EngineLoop.s_Behaviours.Add(this);
            CallMagic("Awake");
        }
        if (enabled && !m_Destroyed && gameObject.m_Live)
            SetEnabledState(true);
    }

    internal void SetEnabledState(bool on)
    {
        if (on == m_EnabledCalled)
            return;
        m_EnabledCalled = on;
        CallMagic(on ? "OnEnable" : "OnDisable");
    }

    internal static MethodInfo FindMethod(Type type, string name, bool withArg = false)
    {
        lock (s_Magic)
        {
            if (s_Magic.TryGetValue((type, name + withArg), out MethodInfo m))
                return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == (withArg ? 1 : 0) && !x.IsGenericMethodDefinition);
            return s_Magic[(type, name + withArg)] = m;
        }
    }

    // A message method by name (any access, base classes too); exceptions are logged as Unity does.
    internal bool CallMagic(string name, object arg = null)
    {
        MethodInfo m = arg != null ? FindMethod(GetType(), name, true) ?? FindMethod(GetType(), name) : FindMethod(GetType(), name);
        if (m == null)
            return false;
        try
        {
            object r = m.Invoke(this, m.GetParameters().Length == 1 ? new[] { arg } : null);
            // Here, any message method that returns an IEnumerator is started as a coroutine,
            // Update included. Unity accepts this only for certain messages such as Start and
            // rejects it for Update.
            if (r is IEnumerator e)
                StartCoroutine(e);
        }
        catch (TargetInvocationException e)
        {
            EngineLoop.ReportException(e.InnerException);
        }
        return true;
    }

    public Coroutine StartCoroutine(IEnumerator routine)
    {
        if (routine == null)
            throw new NullReferenceException("routine is null");
        if (!gameObject.m_Live)
        {
            Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
            return null;
        }
        var co = new Coroutine { m_Owner = this, m_Routine = routine };
        m_Coroutines.Add(co);
        EngineLoop.s_Coroutines.Add(co);
        co.Step();
        return co;
    }

    public void StopCoroutine(Coroutine routine) => routine?.Stop();
    public void StopAllCoroutines() { foreach (Coroutine c in m_Coroutines.ToArray()) c.Stop(); }

    public void Invoke(string methodName, float time) =>
        EngineLoop.s_Invokes.Add(new EngineLoop.InvokeEntry { owner = this, method = methodName, time = EngineLoop.s_Time + time });
    public void CancelInvoke() => EngineLoop.s_Invokes.RemoveAll(i => i.owner == (object)this);

}

public sealed class Coroutine
{
    internal MonoBehaviour m_Owner;
    internal IEnumerator m_Routine;
    internal object m_Wait;
    internal double m_Until;
    internal int m_Frame;
    internal bool m_Done;
    internal readonly List<Coroutine> m_Waiters = new List<Coroutine>();

    internal void Step()
    {
        if (!m_Done)
        {
            bool more;
            try
            {
                more = m_Routine.MoveNext();
            }
            catch (Exception e)
            {
                EngineLoop.ReportException(e);
                more = false;
            }
            if (m_Done)
                return;
            if (!more)
            {
                Finish();
                return;
            }
            m_Wait = m_Routine.Current;
            m_Frame = Time.frameCount;
            switch (m_Wait)
            {
                case WaitForSeconds w:
                    m_Until = EngineLoop.s_Time + w.m_Seconds;
                    return;
                case IEnumerator e:
                    if (!m_Owner.gameObject.m_Live)
                        return;
                    m_Wait = m_Owner.StartCoroutine(e);
                    WaitFor((Coroutine)m_Wait);
                    return;
                case Coroutine child:
                    WaitFor(child);
                    return;
                default:
                    return;
            }
        }
    }

    void WaitFor(Coroutine child)
    {
        if (child == null || child.m_Done)
            m_Wait = null;
        else
            child.m_Waiters.Add(this);
    }

    internal bool Ready(bool endOfFrame)
    {
        if (m_Wait is WaitForEndOfFrame)
            return endOfFrame;
        if (endOfFrame || m_Frame >= Time.frameCount)
            return false;
        switch (m_Wait)
        {
            case WaitForSeconds _: return EngineLoop.s_Time >= m_Until - 1e-6;
            case AsyncOperation op: return op.isDone;
            case Coroutine c: return false;
            default: return true;
        }
    }

    void Finish()
    {
        Stop();
        foreach (Coroutine w in m_Waiters)
            if (!w.m_Done && w.m_Wait == this)
                w.Step();
    }

    internal void Stop()
    {
        m_Done = true;
        m_Owner.m_Coroutines.Remove(this);
        EngineLoop.s_Coroutines.Remove(this);
    }
}

public sealed class WaitForSeconds
{
    internal readonly float m_Seconds;
    public WaitForSeconds(float seconds) { m_Seconds = seconds; }
}

public sealed class WaitForEndOfFrame { }

public class AsyncOperation
{
    internal bool m_Done;
    public virtual bool isDone => m_Done;
    internal void Complete() => m_Done = true;
}

public class Time
{
    public static float time => (float)EngineLoop.s_Time;
    /// <summary>
    /// Always 1/60 of a second in this stub. In Unity, deltaTime is the measured length of the last
    /// frame and changes from frame to frame.
    /// </summary>
    public static float deltaTime => EngineLoop.DeltaTime;
    /// <summary>
    /// This returns the simulated frame clock, the same value as time. Unity instead reports real
    /// elapsed time since startup.
    /// </summary>
    public static float realtimeSinceStartup => (float)EngineLoop.s_Time;
    public static int frameCount => EngineLoop.s_Frame;
}

/// <summary>Host API: the stand-in's frame loop and clock.</summary>
public static class EngineLoop
{
    internal class InvokeEntry { public MonoBehaviour owner; public string method; public double time; }

    internal static readonly List<GameObject> s_Objects = new List<GameObject>();
    internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
    internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
    internal static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
    static readonly List<(Object obj, double time)> s_Destroys = new List<(Object, double)>();
    internal static double s_Time;
    internal static int s_Frame;
    internal static bool s_AssetMode;
    internal static List<GameObject> s_Deferred;

    /// <summary>Seconds per frame of the stand-in clock.</summary>
    public static float DeltaTime => 1f / 60f;
    /// <summary>The last exception thrown by a lifecycle method, coroutine or Invoke (Unity logs it and goes on).</summary>
    public static Exception LastException { get; private set; }

    internal static void ReportException(Exception e) => Debug.LogException(LastException = e);

    /// <summary>Runs build with every GameObject it creates made an asset (prefab template: no scene, no lifecycle).</summary>
    public static GameObject BuildAsset(Func<GameObject> build)
    {
        bool old = s_AssetMode;
        s_AssetMode = true;
        try { return build(); }
        finally { s_AssetMode = old; }
    }

    /// <summary>Runs build with Awake/OnEnable of every GameObject it creates held back until it returns (as a scene
    /// load does: fields are set first). Nested calls just run build.</summary>
    public static T Deferred<T>(Func<T> build)
    {
        if (s_Deferred != null)
            return build();
        var created = s_Deferred = new List<GameObject>();
        try
        {
            return build();
        }
        finally
        {
            s_Deferred = null;
            foreach (GameObject go in created)
                go.m_Building = false;
            foreach (GameObject go in created)
                go.transform.root.gameObject.UpdateLive();
        }
    }

    /// <summary>Runs frames until condition holds (sleeping up to 15 ms a frame while web requests are pending),
    /// up to timeoutSeconds of real time. Returns whether it held.</summary>
    public static bool RunUntil(Func<bool> condition, float timeoutSeconds = 10f)
    {
        var sw = Stopwatch.StartNew();
        while (!condition())
        {
            if (sw.Elapsed.TotalSeconds > timeoutSeconds)
                return false;
            Task[] pending = UnityWebRequest.PendingTasks();
            if (pending.Length > 0)
                Task.WaitAny(pending, 15);
            Step();
        }
        return true;
    }

    public static void Step()
    {
        s_Frame++;
        s_Time += DeltaTime;
        SceneManager.ApplyPending();
        UnityWebRequest.PollAll();
        Input.BeginFrame();
        MonoBehaviour[] all = s_Behaviours.ToArray();
        foreach (MonoBehaviour b in all)
            if (b.m_EnabledCalled && !b.m_Started && !b.m_Destroyed)
            {
                b.m_Started = true;
                b.CallMagic("Start");
            }
        // FixedUpdate runs exactly once per frame here, just before Update. Unity runs it on its
        // own fixed timestep, so it can run zero, one or several times in a frame.
        Call(all, "FixedUpdate");
        Call(all, "Update");
        foreach (InvokeEntry i in s_Invokes.ToArray())
        {
            if (i.time > s_Time + 1e-6 || !s_Invokes.Contains(i))
                continue;
            s_Invokes.Remove(i);
            if (!i.owner.m_Destroyed && !i.owner.CallMagic(i.method))
                Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
        }
        Resume(false);
        Call(all, "LateUpdate");
        Resume(true);
        foreach (var d in s_Destroys.ToArray())
            if (d.time <= s_Time + 1e-6)
            {
                s_Destroys.Remove(d);
                DestroyNow(d.obj);
            }
        Input.EndFrame();
    }

    static void Call(MonoBehaviour[] all, string method)
    {
        foreach (MonoBehaviour b in all)
            if (b.m_Started && b.m_EnabledCalled && !b.m_Destroyed)
                b.CallMagic(method);
    }

    static void Resume(bool endOfFrame)
    {
        foreach (Coroutine c in s_Coroutines.ToArray())
            if (!c.m_Done && c.Ready(endOfFrame))
                c.Step();
    }

    public static void RunFrames(int n)
    {
        for (int i = 0; i < n; i++)
            Step();
    }

    public static void RunSeconds(float seconds) => RunFrames((int)Math.Ceiling(seconds / DeltaTime - 1e-4));

    /// <summary>Runs frames until settleFrames frames in a row had no web request pending (or quit), up to
    /// timeoutSeconds of real time.</summary>
    public static void RunUntilIdle(int settleFrames = 60, float timeoutSeconds = 30f)
    {
        int quiet = 0;
        RunUntil(() => Application.QuitRequested || (quiet = UnityWebRequest.PendingTasks().Length > 0 ? 0 : quiet + 1) > settleFrames, timeoutSeconds);
    }

    /// <summary>For tests: destroys every scene object (no callbacks), clears coroutines, invokes, clock, input,
    /// loaded scene, PlayerPrefs cache, log history and LastException. Registered scenes and prefabs stay.</summary>
    public static void Reset()
    {
        foreach (GameObject go in s_Objects.ToArray())
            if (!go.IsAsset)
                Bury(go, false);
        s_Behaviours.RemoveAll(b => b.m_Destroyed);
        s_Coroutines.Clear();
        s_Invokes.Clear();
        s_Destroys.Clear();
        s_Time = 0;
        s_Frame = 0;
        LastException = null;
        Input.Reset();
        SceneManager.Reset();
        PlayerPrefs.Reset();
        UnityWebRequest.Reset();
        Debug.History.Clear();
        Application.Reset();
    }

    internal static void ScheduleDestroy(Object obj, float t) => s_Destroys.Add((obj, s_Time + t));

    internal static void DestroyNow(Object obj)
    {
        if (obj == null)
            return;
        if (obj is GameObject go)
        {
            Kill(go);
            Bury(go, true);
            go.transform.m_Parent?.m_Children.Remove(go.transform);
        }
        else if (obj is Component c && !(c is Transform))
        {
            if (c is MonoBehaviour mb)
            {
                mb.SetLive(false);
                if (mb.m_Awoken)
                    mb.CallMagic("OnDestroy");
            }
            Forget(c);
            c.gameObject.m_Components.Remove(c);
        }
        else if (!(obj is Component))
            obj.m_Destroyed = true;
    }

    static void Kill(GameObject go)
    {
        go.m_Live = false;
        foreach (Component c in go.m_Components.ToArray())
            (c as MonoBehaviour)?.SetLive(false);
        foreach (Transform t in go.transform.m_Children.ToArray())
            Kill(t.gameObject);
    }

    static void Bury(GameObject go, bool callbacks)
    {
        if (go.m_Destroyed)
            return;
        foreach (Component c in go.m_Components.ToArray())
        {
            if (callbacks && c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed)
                mb.CallMagic("OnDestroy");
            Forget(c);
        }
        go.m_Destroyed = true;
        s_Objects.Remove(go);
        foreach (Transform t in go.transform.m_Children.ToArray())
            Bury(t.gameObject, callbacks);
    }

    static void Forget(Component c)
    {
        c.m_Destroyed = true;
        if (c is MonoBehaviour mb)
        {
            mb.StopAllCoroutines();
            s_Behaviours.Remove(mb);
            s_Invokes.RemoveAll(i => i.owner == (object)mb);
        }
    }
}
