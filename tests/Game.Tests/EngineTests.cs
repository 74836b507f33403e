using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The engine's lifecycle, coroutines and Destroy as the first commit's helpers use them.</summary>
    public class EngineTests
    {
        public EngineTests() => EngineLoop.Reset();

        [Fact]
        public void CoroutineRunnerTicksOnTimeAndDestroysItselfAtTheEnd()
        {
            var ticks = new List<float>();
            bool done = false;
            CoroutineRunner runner = CoroutineRunner.RunCoroutine(CoroutineUtils.StartWaiting(1f, () => done = true, 0.3f, ticks.Add));
            for (int i = 0; i < 11; i++)
                EngineLoop.Step(0.1f);
            Assert.Equal(3, ticks.Count);
            Assert.False(done);
            EngineLoop.Step(0.1f);
            Assert.Equal(new[] { 0.3f, 0.6f, 0.9f, 1.2f }, ticks.ToArray(), new FloatComparer());
            Assert.True(done);
            Assert.True(runner == null);
        }

        [Fact]
        public void DisableOnStartHidesTheObjectAfterAwakeAndOnEnable()
        {
            var go = new GameObject("hint");
            go.AddComponent<DisableOnStart>();
            Assert.True(go.activeSelf);
            EngineLoop.Step(0.1f);
            Assert.False(go.activeSelf);
        }

        private class FloatComparer : IEqualityComparer<float>
        {
            public bool Equals(float x, float y) => System.Math.Abs(x - y) < 1e-4f;
            public int GetHashCode(float obj) => 0;
        }
    }
}
