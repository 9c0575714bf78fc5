/*
 * Checks that the scheduled comparer returns zero for broadcasts created with no settings, both
 * for the same instance and for two separate ones.
 */
using System.Linq;
using BroadcastServiceLib.POCO;
using Veldenia.Models;
using Xunit;

namespace BroadcastServiceLib.Tests
{
    public class ScheduledComparerTests
    {
        [Fact]
        public void UnscheduledBroadcastsCompareEqual()
        {
            var comparer = new ScheduledComparer();
            var first = new EM_Broadcast();
            var second = new EM_Broadcast();

            // Repeating the pair of comparisons a thousand times makes the test fail if any single
            // call is nonzero.
            Assert.All(Enumerable.Range(0, 1000), _ =>
            {
                Assert.Equal(0, comparer.Compare(first, first));
                Assert.Equal(0, comparer.Compare(first, second));
            });
        }
    }
}
