using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class EngineTests
    {
        private class Probe : MonoBehaviour
        {
            public static readonly List<string> Calls = new List<string>();
            [SerializeField] private int _value;
            public int Value { get => _value; set => _value = value; }

            private void Awake() => Calls.Add("Awake");
            private void OnEnable() => Calls.Add("OnEnable");
            private void Start() => Calls.Add("Start");
            private void Update() => Calls.Add("Update");
            private void OnDisable() => Calls.Add("OnDisable");
            private void OnDestroy() => Calls.Add("OnDestroy");

            public IEnumerator Waits(List<float> times)
            {
                yield return null;
                times.Add(Time.time);
                yield return new WaitForSeconds(1f);
                times.Add(Time.time);
                yield return StartCoroutine(Nested(times));
                times.Add(Time.time);
            }

            private IEnumerator Nested(List<float> times)
            {
                yield return new WaitForSeconds(0.5f);
                times.Add(-Time.time);
            }
        }

        public EngineTests() => EngineLoop.Reset();

        [Fact]
        public void LifecycleRunsInUnityOrderAndDestroyTakesEffectAtFrameEnd()
        {
            Probe.Calls.Clear();
            var go = new GameObject("probe");
            var probe = go.AddComponent<Probe>();
            Assert.Equal(new[] { "Awake", "OnEnable" }, Probe.Calls);
            EngineLoop.Step(0.1f);
            Assert.Equal(new[] { "Awake", "OnEnable", "Start", "Update" }, Probe.Calls);
            Object.Destroy(go);
            Assert.True(probe != null);
            EngineLoop.Step(0.1f);
            Assert.True(probe == null);
            Assert.False(go);
            Assert.Equal(new[] { "Awake", "OnEnable", "Start", "Update", "Update", "OnDisable", "OnDestroy" }, Probe.Calls);
        }

        [Fact]
        public void CoroutinesResumeOnTime()
        {
            var probe = new GameObject("c").AddComponent<Probe>();
            var times = new List<float>();
            probe.StartCoroutine(probe.Waits(times));
            for (int i = 0; i < 30; i++)
                EngineLoop.Step(0.1f);
            Assert.Equal(4, times.Count);
            Assert.Equal(0.1f, times[0], 3);
            Assert.Equal(1.1f, times[1], 3);
            Assert.Equal(-1.6f, times[2], 3);
            Assert.Equal(1.6f, times[3], 3);
        }

        [Fact]
        public void InstantiateCopiesSerializedFieldsAndChildren()
        {
            var prefab = new GameObject("prefab");
            prefab.AddComponent<Probe>().Value = 7;
            new GameObject("child").transform.SetParent(prefab.transform, false);
            var copy = Object.Instantiate(prefab);
            Assert.Equal(7, copy.GetComponent<Probe>().Value);
            Assert.NotNull(copy.transform.Find("child"));
            Assert.NotSame(prefab.transform.GetChild(0), copy.transform.GetChild(0));
        }
    }
}
