// Stand-in for the maker's DTM engine: uDTM.Common.JobManager (jobs run on a worker thread, each with its async result).
using System;
using System.Threading;
using uDPI.DataTypes;

namespace uDTM.Common
{
    public delegate void ProgressCallback(ProgressInfo progress);
    public delegate void AbortCallback();
    public delegate void ErrorCallback(string message);
}

namespace uDTM.Common.JobManager
{
    public class AsyncOperation<T> : IAsyncResult
    {
        private readonly ManualResetEvent _Done = new ManualResetEvent(false);
        private readonly AsyncCallback _Callback;

        public AsyncOperation(AsyncCallback callback, object state) { _Callback = callback; AsyncState = state; }

        public T Result { get; private set; }
        public object AsyncState { get; }
        public WaitHandle AsyncWaitHandle { get { return _Done; } }
        public bool CompletedSynchronously { get { return false; } }
        public bool IsCompleted { get; private set; }

        public void Complete(T result)
        {
            Result = result;
            IsCompleted = true;
            _Done.Set();
            _Callback?.Invoke(this);
        }
    }

    public interface IJobManager
    {
        IAsyncResult BeginJob(Job job, AsyncCallback callback, object state);
        object EndJob(IAsyncResult result);
    }

    public abstract class Job : IDisposable
    {
        protected IAsyncResult _AsyncResult;

        protected Job(IJobManager jobManager) : this(Guid.NewGuid(), jobManager) { }
        protected Job(Guid jobId, IJobManager jobManager) { JobId = jobId; JobManager = jobManager; }

        public Guid JobId { get; }
        public IJobManager JobManager { get; }

        protected abstract void Execute();

        /// <summary>Runs the job; a job that fails ends with no result.</summary>
        internal IAsyncResult Start(AsyncCallback callback, object state)
        {
            var operation = new AsyncOperation<object>(callback, state);
            _AsyncResult = operation;
            ThreadPool.QueueUserWorkItem(_ => {
                try { Execute(); }
                catch (Exception) { if (!operation.IsCompleted) operation.Complete(null); }
            });
            return operation;
        }

        public void Dispose() { Dispose(true); }
        protected virtual void Dispose(bool isDisposed) { }
    }

    public class JobManager : IJobManager
    {
        public IAsyncResult BeginJob(Job job, AsyncCallback callback, object state) { return job.Start(callback, state); }

        public object EndJob(IAsyncResult result)
        {
            result.AsyncWaitHandle.WaitOne();
            return ((AsyncOperation<object>)result).Result;
        }
    }
}
