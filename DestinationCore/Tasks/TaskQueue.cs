using System;
using System.Threading;
using System.Threading.Tasks;

namespace Net.Tortevik.Destination.Tasks
{
    /// <summary>
    /// Runs tasks made one by one by OnCreateTask (numbered from 1) with at most
    /// MaxConcurrentTasks at a time, until OnCreateTask gives null or the queue is cancelled.
    /// </summary>
    public class TaskQueue<TTask, TSource, TResult> where TTask : class
    {
        private volatile bool _cancelled;

        public TaskQueue(TSource source)
        {
            Source = source;
            MaxConcurrentTasks = 1;
        }

        public TSource Source { get; private set; }

        public int MaxConcurrentTasks { get; set; }

        public Func<TaskQueue<TTask, TSource, TResult>, int, TTask> OnCreateTask { get; set; }

        public Func<TaskQueue<TTask, TSource, TResult>, int, TTask, TResult> OnExecuteTask { get; set; }

        public Action<TaskQueue<TTask, TSource, TResult>, int, TTask, TResult> OnEndTask { get; set; }

        public Action<TaskQueue<TTask, TSource, TResult>, int, TTask, Exception> OnTaskError { get; set; }

        public Action<TaskQueue<TTask, TSource, TResult>> OnJobCompleted { get; set; }

        /// <summary>
        /// Returns at once; OnJobCompleted is called once every started task has ended. The queue
        /// and each task get a thread of their own, as they run long.
        /// </summary>
        public void RunAsync()
        {
            Task.Factory.StartNew(Run, TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// Starts no new task; those running end as they will.
        /// </summary>
        public void CancelAsync()
        {
            _cancelled = true;
        }

        private void Run()
        {
            using (var slots = new SemaphoreSlim(Math.Max(1, MaxConcurrentTasks)))
            using (var running = new CountdownEvent(1))
            {
                for (var i = 1; ; i++)
                {
                    slots.Wait();
                    var task = _cancelled ? null : OnCreateTask(this, i);
                    if (task == null)
                    {
                        slots.Release();
                        break;
                    }
                    running.AddCount();
                    var number = i;
                    Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            var result = OnExecuteTask(this, number, task);
                            if (OnEndTask != null)
                            {
                                OnEndTask(this, number, task, result);
                            }
                        }
                        catch (Exception ex)
                        {
                            if (OnTaskError != null)
                            {
                                OnTaskError(this, number, task, ex);
                            }
                        }
                        finally
                        {
                            slots.Release();
                            running.Signal();
                        }
                    }, TaskCreationOptions.LongRunning);
                }
                running.Signal();
                running.Wait();
            }
            if (OnJobCompleted != null)
            {
                OnJobCompleted(this);
            }
        }
    }
}
