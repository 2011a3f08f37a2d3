using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class EngineTests : GameTest
{
    static readonly List<string> Calls = new List<string>();

    public EngineTests() => Calls.Clear();

    class Probe : MonoBehaviour
    {
        bool updated;
        void Awake() => Calls.Add("Awake");
        void OnEnable() => Calls.Add("OnEnable");
        void Start() => Calls.Add("Start");
        void Update() { if (!updated) Calls.Add("Update"); updated = true; }
        void LateUpdate() { if (Calls[^1] == "Update") Calls.Add("LateUpdate"); }
        void OnDisable() => Calls.Add("OnDisable");
        void OnDestroy() => Calls.Add("OnDestroy");
    }

    class Timed : MonoBehaviour
    {
        IEnumerator Start()
        {
            Invoke(nameof(Ping), 0.25f);
            yield return new WaitForSeconds(0.5f);
            Calls.Add("waited");
            yield return StartCoroutine(Child());
            Calls.Add("after child");
        }
        IEnumerator Child() { yield return null; Calls.Add("child"); }
        void Ping() => Calls.Add("ping");
    }

    [Fact]
    public void LifecycleRunsInUnityOrder()
    {
        var go = new GameObject("probe");
        go.AddComponent<Probe>();
        EngineLoop.Step();
        go.SetActive(false);
        go.SetActive(true);
        Object.Destroy(go);
        Assert.True(go);
        EngineLoop.Step();

        Assert.False(go);
        Assert.Equal("Awake OnEnable Start Update LateUpdate OnDisable OnEnable OnDisable OnDestroy", string.Join(" ", Calls));
    }

    [Fact]
    public void CoroutinesAndInvokeFollowTheClock()
    {
        var go = new GameObject("timed");
        go.AddComponent<Timed>();
        EngineLoop.RunSeconds(0.2f);
        Assert.Empty(Calls);
        EngineLoop.RunSeconds(0.1f);
        Assert.Equal(new[] { "ping" }, Calls);
        EngineLoop.RunSeconds(0.2f);
        Assert.Equal(new[] { "ping" }, Calls);
        EngineLoop.Step();
        Assert.Equal(new[] { "ping", "waited" }, Calls);
        EngineLoop.Step();
        Assert.Equal(new[] { "ping", "waited", "child", "after child" }, Calls);

        go.AddComponent<Timed>();
        EngineLoop.Step();
        go.SetActive(false);
        go.SetActive(true);
        EngineLoop.RunSeconds(1f);
        Assert.Equal(new[] { "ping", "waited", "child", "after child", "ping" }, Calls);
    }
}
