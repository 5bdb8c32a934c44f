/*
 * Checks how AbortMethod runs a cancel method on a mediator, found by the name it is given. A
 * found method that returns an IAsyncResult is waited for, and the callback then gets true. A name
 * the mediator lacks gives an ERROR log line naming it, and nothing is called. A method that
 * returns nothing still runs, but no callback is made.
 */
using System;
using System.Threading;
using DeviceSDD58Series.Controls;
using uDPI.Log;
using uDTM.Common.JobManager;
using Xunit;

namespace DeviceSDD58Series.Tests
{
    /// <summary>The abort method that a method widget's cancel runs on its mediator, by the name its definition gives.</summary>
    public class AbortMethodTests
    {
        /// <summary>
        /// Calls counts calls to both methods, so a test can tell whether the name led to any call
        /// at all.
        /// </summary>
        public class Mediator
        {
            public int Calls;

            /// <summary>Done a little later, on another thread.</summary>
            public IAsyncResult Abort()
            {
                Calls++;
                var operation = new AsyncOperation<bool>(null, null);
                // The 50 ms delay on a pool thread leaves the result incomplete when Abort
                // returns, so a true _Result right after Run shows that ExecuteAbortMethod waited
                // for it.
                ThreadPool.QueueUserWorkItem(_ => { Thread.Sleep(50); operation.Complete(true); });
                return operation;
            }

            /// <summary>
            /// Returns void rather than an IAsyncResult, which is the case that must get no
            /// callback.
            /// </summary>
            public void Stop() { Calls++; }
        }

        private readonly Logger _Log = new Logger();
        private readonly Mediator _Mediator = new Mediator();
        /// <summary>
        /// Stays null unless the callback runs, so a test can tell no callback apart from a false
        /// one.
        /// </summary>
        private bool? _Result;

        private void Run(string methodName)
        {
            new AbortMethod(null, _Log).ExecuteAbortMethod(_Mediator, methodName, aborted => _Result = aborted);
        }

        [Fact]
        public void NamedMethodRunsAndIsWaitedForBeforeTheCallbackGetsTrue()
        {
            Run("Abort");
            Assert.Equal(1, _Mediator.Calls);
            Assert.True(_Result);
        }

        [Fact]
        public void MissingMethodIsLoggedAndNothingIsCalled()
        {
            Run("NoSuchMethod");
            Assert.Equal(0, _Mediator.Calls);
            Assert.Null(_Result);
            Assert.Contains(_Log.Lines, l => l.StartsWith("ERROR") && l.Contains("NoSuchMethod"));
        }

        [Fact]
        public void MethodReturningNoAsyncResultGetsNoCallback()
        {
            Run("Stop");
            Assert.Equal(1, _Mediator.Calls);
            Assert.Null(_Result);
        }
    }
}
