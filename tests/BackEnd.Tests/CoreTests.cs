/*
 * Tests cover TaskQueue's scheduling and ExceptionTool's message flattening. The queue tests use
 * callbacks that record into thread-safe counters and bags. They block on a ManualResetEventSlim
 * set by OnJobCompleted, with a ten-second limit.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using Net.Tortevik.Destination.Tasks;
using Net.Tortevik.Destination.Utils;
using Xunit;

namespace BackEnd.Tests
{
    public class CoreTests
    {
        [Fact]
        public void TaskQueue_RunsAtMostMaxConcurrent_AndCompletesOnceAfterAll()
        {
            var running = 0;
            var most = 0;
            var ended = new ConcurrentBag<int>();
            var completed = 0;
            var done = new ManualResetEventSlim();
            // OnCreateTask returns null after index 10, which ends creation, so tasks 1 to 10 run.
            var queue = new TaskQueue<string, string, int>("source")
            {
                MaxConcurrentTasks = 3,
                OnCreateTask = (q, i) => i <= 10 ? "task " + i : null,
                OnExecuteTask = (q, i, task) =>
                {
                    var now = Interlocked.Increment(ref running);
                    InterlockedMax(ref most, now);
                    // The sleep keeps tasks overlapping long enough for the peak to reach the
                    // limit of 3.
                    Thread.Sleep(30);
                    Interlocked.Decrement(ref running);
                    return i * 10;
                },
                OnEndTask = (q, i, task, result) => ended.Add(result),
                OnJobCompleted = q =>
                {
                    Assert.Equal(10, ended.Count);
                    Interlocked.Increment(ref completed);
                    done.Set();
                }
            };

            queue.RunAsync();

            Assert.True(done.Wait(10000));
            Assert.Equal(3, most);
            // Each task returns i * 10, so the results sum to 10 × (1 + … + 10) = 550.
            Assert.Equal(550, Sum(ended));
            // The pause gives a late second OnJobCompleted time to fire; the count must still be
            // 1.
            Thread.Sleep(100);
            Assert.Equal(1, completed);
        }

        [Fact]
        public void TaskQueue_ErrorGoesToOnTaskError_AndCancelStopsNewTasks()
        {
            var created = 0;
            var errors = new ConcurrentBag<Exception>();
            var done = new ManualResetEventSlim();
            // One task runs at a time, so cancelling during task 3's error leaves no task 4
            // created, which makes the created count 3.
            var queue = new TaskQueue<string, object, int>(null)
            {
                MaxConcurrentTasks = 1,
                OnCreateTask = (q, i) =>
                {
                    Interlocked.Increment(ref created);
                    return "task " + i;
                },
                OnExecuteTask = (q, i, task) =>
                {
                    if (i == 3) throw new InvalidOperationException("part 3 failed");
                    return i;
                },
                OnTaskError = (q, i, task, ex) =>
                {
                    errors.Add(ex);
                    q.CancelAsync();
                },
                OnJobCompleted = q => done.Set()
            };

            queue.RunAsync();

            Assert.True(done.Wait(10000));
            Assert.Equal(3, created);
            Assert.Equal("part 3 failed", Assert.Single(errors).Message);
        }

        [Fact]
        public void GetFullMessage_GivesEveryInnerMessage_AggregateIncluded()
        {
            var exception = new InvalidOperationException("outer", new AggregateException("aggregate", new Exception("first"), new Exception("second", new Exception("deepest"))));

            // The first line is the outer message. Next comes the AggregateException's message,
            // which .NET builds by appending each inner message in parentheses. Then every inner
            // message follows in depth-first order.
            Assert.Equal(string.Join(Environment.NewLine, "outer", "aggregate (first) (second)", "first", "second", "deepest"), ExceptionTool.GetFullMessage(exception));
        }

        private static void InterlockedMax(ref int target, int value)
        {
            int seen;
            // Compare-and-swap loop: it exits once target is already at least value, or once the
            // swap succeeds; it retries only when another thread changed target between the read
            // and the swap.
            while ((seen = target) < value && Interlocked.CompareExchange(ref target, value, seen) != seen)
            {
            }
        }

        private static int Sum(ConcurrentBag<int> values)
        {
            var sum = 0;
            foreach (var value in values) sum += value;
            return sum;
        }
    }
}
