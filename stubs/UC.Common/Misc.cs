// Stand-in for the host framework's helpers for actions, locking and background work.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace UC.Common.Misc
{
    /// <summary>
    /// Calls the action registered for an object's own type; objects of other types are ignored.
    /// </summary>
    public class ActionMapper
    {
        private readonly Dictionary<Type, Action<object>> _actions = new Dictionary<Type, Action<object>>();

        public ActionMapper On<T>(Action<T> action)
        {
            _actions[typeof(T)] = o => action((T)o);
            return this;
        }

        public void MapObject(object obj)
        {
            if (obj != null && _actions.TryGetValue(obj.GetType(), out var action))
            {
                action(obj);
            }
        }
    }

    /// <summary>
    /// Holds one object: readers use it together, an update replaces it alone.
    /// </summary>
    public class AsyncLocked<T>
        where T : class
    {
        private readonly SemaphoreSlim _writer = new SemaphoreSlim(1, 1);
        private readonly SemaphoreSlim _readerCount = new SemaphoreSlim(1, 1);
        private int _readers;
        private T _object;

        public async Task UpdateObject(Func<T, Task<T>> update)
        {
            await _writer.WaitAsync();
            try
            {
                _object = await update(_object);
            }
            finally
            {
                _writer.Release();
            }
        }

        public Task ReaderLock(Func<T, Task> action, bool throwIfNull)
        {
            return ReaderLockForResult(async o =>
            {
                await action(o);
                return true;
            }, throwIfNull);
        }

        public async Task<TR> ReaderLockForResult<TR>(Func<T, Task<TR>> action, bool throwIfNull)
        {
            await _readerCount.WaitAsync();
            try
            {
                if (++_readers == 1)
                {
                    await _writer.WaitAsync();
                }
            }
            finally
            {
                _readerCount.Release();
            }
            try
            {
                if (_object == null && throwIfNull)
                {
                    throw new InvalidOperationException(typeof(T).Name + " is not open");
                }
                return await action(_object);
            }
            finally
            {
                await _readerCount.WaitAsync();
                if (--_readers == 0)
                {
                    _writer.Release();
                }
                _readerCount.Release();
            }
        }
    }

    /// <summary>
    /// Work running in the background until it is canceled.
    /// </summary>
    public sealed class RunningTask : IDisposable
    {
        private readonly CancellationTokenSource _cts = new CancellationTokenSource();
        private Task _task;

        public static RunningTask Start(Func<CancellationToken, Task> work, TaskScheduler scheduler)
        {
            var running = new RunningTask();
            running._task = Task.Factory.StartNew(() => work(running._cts.Token), CancellationToken.None,
                                                  TaskCreationOptions.DenyChildAttach, scheduler ?? TaskScheduler.Default).Unwrap();
            return running;
        }

        public async Task CancelAndWait(bool ignoreErrors)
        {
            _cts.Cancel();
            try
            {
                await _task;
            }
            catch when (ignoreErrors)
            {
            }
        }

        public void Dispose()
        {
            _cts.Dispose();
        }
    }
}
