/*
 * Finds every concrete IEasing in the engine's easing namespace by reflection and checks that each
 * one starts and ends on the given values, and that each EaseInOut variant passes the midpoint. As
 * the asserts use it, GetResult's arguments are time, duration, start value and end value.
 */
using System;
using System.Linq;
using Mellero.Engine.Easing;
using Xunit;

namespace Mellero.Tests
{
    public class EasingTests
    {
        [Fact]
        public void EveryEasingRunsFromStartToEndAndInOutPassesTheMiddle()
        {
            var easings = typeof(IEasing).Assembly.GetTypes()
                .Where(t => t.Namespace == typeof(IEasing).Namespace && typeof(IEasing).IsAssignableFrom(t) && !t.IsInterface)
                .Select(t => (IEasing)Activator.CreateInstance(t, true)).ToList();
            // Fails if the namespace filter finds too few types, instead of passing with an empty
            // loop.
            Assert.True(easings.Count > 10);
            foreach (var easing in easings)
            {
                var name = easing.GetType().Name;
                Assert.True(Math.Abs(easing.GetResult(0f, 2f, 10f, 30f) - 10f) < 0.001f, name + " start");
                Assert.True(Math.Abs(easing.GetResult(2f, 2f, 10f, 30f) - 30f) < 0.001f, name + " end");
                if (name.StartsWith("EaseInOut"))
                    Assert.True(Math.Abs(easing.GetResult(1f, 2f, 10f, 30f) - 20f) < 0.001f, name + " middle");
            }
        }
    }
}
