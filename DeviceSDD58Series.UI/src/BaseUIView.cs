/*
 * Provides a WPF UserControl base for device views: only subclasses can construct it, it exposes a
 * Close event, and Dispose has an empty body.
 */
#region Using directives

using DeviceSDD58Series.Controls;
using System;
using System.Resources;
using System.Windows.Controls;

#endregion

#pragma warning disable 1591

namespace DeviceSDD58Series.UI
{
    /// <summary>
    /// Base view class that defines the event handling and destruction mechanism of the application.
    /// </summary>
    public class BaseUIView : UserControl, IDisposable
    {
        #region Variable Declaration

        #endregion

        #region CTOR and DTOR

        protected BaseUIView()
        {
        }

        /// <summary>
        /// The finalizer calls the same empty Dispose before suppressing further finalization.
        /// </summary>
        ~BaseUIView()
        {
            Dispose();
            GC.SuppressFinalize(this);
        }

        #endregion

        public event CloseEventDelegate Close;
        public void Dispose()
        {

        }
    }
}

#pragma warning restore 1591
