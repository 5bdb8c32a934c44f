/*
 * Runs a named method on any object through reflection as an abort operation. A missing method is
 * logged and ignored. When the method returns an IAsyncResult, the call waits on it synchronously
 * before reporting success to the callback.
 */
using System;
using System.Reflection;
using uDPI.UI;
using uDPI.Log;

namespace DeviceSDD58Series.Controls
{
    public class AbortMethod : IDisposable
    {
        protected IWidgetController _controller;
        protected ILogger _log;
        public AbortMethod(IWidgetController controller, ILogger log)
        {
            _controller = controller;
            _log = log;
        }

        public void ExecuteAbortMethod(object target, string methodName, AbortMethodCallback resultCallback)
        {
            // The lookup uses the object's runtime type and finds only public methods; Invoke
            // passes no arguments, so the method must take none.
            var abortMethodInfo = target.GetType().GetMethod(methodName);
            if (abortMethodInfo == null)
            {
                this._log.Error(string.Format("AbortMethod::ExecuteAbortMethod:Failed to execute {0} method, unable to retrieve from DTM BL", methodName), LogType.ApplicationDERIVED);
                return;
            }
            var response = abortMethodInfo.Invoke(target, null) as IAsyncResult;
            if (response != null)
            {
                if (response.AsyncWaitHandle != null)
                {
                    // Blocks the calling thread until the operation signals. The callback only
                    // ever receives true, and it is not called when the method returns anything
                    // other than an IAsyncResult.
                    response.AsyncWaitHandle.WaitOne();
                    if (response.IsCompleted)
                    {
                        resultCallback(true);
                    }
                }
            }
        }
        #region IDisposable Members
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose of all of the contained Items
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
        }
        #endregion
    }
}
