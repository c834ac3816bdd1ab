/*
 * Runs tasks on a fixed set of dedicated background threads, created at construction and all
 * consuming one shared blocking queue. QueueTask adds tasks, and each worker takes and executes
 * them until adding is completed. The queue is backed by a bag, so tasks run in no fixed order. A
 * thread-local flag marks the workers so that only they may run tasks inline. Dispose closes the
 * queue, waits for every worker to drain it and exit, then releases it; the finalizer only sets
 * the disposed flag.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NLog;

namespace Ixvotor.Core.Common.TaskSchedulers
{
    public sealed class ThreadPerTaskScheduler : TaskScheduler, IDisposable
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// 取得目前作用中的執行緒數目
        /// </summary>
        public override int MaximumConcurrencyLevel
        {
            // Equals the thread count fixed in the constructor; threads are never added or
            // removed.
            get { return _threads.Count; }
        }

        private BlockingCollection<Task> _tasks;
        /// <summary>
        /// True only on worker threads; every other thread sees the default false.
        /// </summary>
        private ThreadLocal<bool> m_schedulerThread;
        private readonly List<Thread> _threads;
        private bool _disposed;

        /// <summary>
        /// 初始化排程器
        /// </summary>
        /// <param name="numberOfThreads">
        /// 產生的執行緒數目.</param>
        public ThreadPerTaskScheduler(int numberOfThreads)
        {

            // 驗證 numberOfThreads.
            if (numberOfThreads < 1) throw
                    new ArgumentOutOfRangeException("concurrencyLevel");

            m_schedulerThread = new ThreadLocal<bool>();
            // The collection is unbounded, so QueueTask never blocks, even on a busy worker
            // thread that queues tasks itself.
            _tasks = new BlockingCollection<Task>(
                new ConcurrentBag<Task>());


            // 建立並啟動執行緒
            _threads = Enumerable.Range(0, numberOfThreads).Select(i =>
            {
                var t = new Thread(ob =>
                {
                    // Anything thrown out of the consuming loop is logged and ends this worker
                    // thread for good.
                    try
                    {
                        // 標記為 scheduler 執行緒
                        m_schedulerThread.Value = true;

                        // 在每個執行緒中啟動工作執行.
                        foreach (Task task in _tasks.GetConsumingEnumerable())
                            // 工作可能會被其它執行緒取走及執行
                            TryExecuteTask(task);
                    }
                    catch (Exception ex)
                    {
                        logger.Error(ex, "Error");
                    }
                })
                {
                    // 設定執行緒名稱
                    Name = string.Format("TPT_{0}", i),
                    // 將其設定為背景執行緒
                    IsBackground = true
                };
                return t;

            }).ToList();

            _threads.ForEach(t =>
            {
                // Threads start only after the whole list is built, so _threads is complete before
                // any worker runs.
                t.Start(t.Name);
            });
        }

        protected override void QueueTask(Task task)
        {
            // 將工作推入 blocking collection 中
            if (_disposed)
                throw new ObjectDisposedException(nameof(ThreadPerTaskScheduler));
            // Tasks that have already completed are not queued.
            if (task.IsCompleted == false)
                _tasks.Add(task);
        }

        protected override bool TryExecuteTaskInline(
            Task task, bool taskWasPreviouslyQueued)
        {
            // 只有我們目前的執行緒可以執行內嵌工作
            return m_schedulerThread.Value && TryExecuteTask(task);
        }

        protected override IEnumerable<Task> GetScheduledTasks()
        {
            // 列舉排程工作
            // 注意: 當 debugger 中斷時，可能會顯示重覆的工作
            return _tasks.ToArray();
        }

        // 實作 IDisposable
        private void Dispose(bool disposing)
        {
            if (_disposed) return;
            // Only the disposing path touches the queue and threads; from the finalizer, other
            // managed objects may already be finalized.
            if (disposing)
            {
                // 封鎖此實例，已進行新工作派送
                _tasks.CompleteAdding();

                // Join blocks until each worker has drained the remaining tasks and left its loop,
                // so Dispose must not be called from a worker thread, which would wait on itself.
                foreach (var t in _threads)
                    t.Join();

                _tasks.Dispose();
                _tasks = null;
            }
            // From here on, QueueTask throws ObjectDisposedException.
            _disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~ThreadPerTaskScheduler()
        {
            Dispose(false);
        }
    }
}
