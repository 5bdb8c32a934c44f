using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using uDPI.Delegates;
using uDPI.UI;
using uDPI.Core;
using uDPI.Device;
using uDPI.Log;
using uDPI.Common;
using uDPI.Data;
using System.Windows;
using uDPI.Configuration;
using uDPI.DataTypes;
using System.Windows.Media.Imaging;
using System.IO;
using System.Windows.Threading;
using MessageBoxResult = uDPI.Common.MessageBoxResult;

namespace DeviceSDD58Series.Controls
{
    public class PopupViewModel :DPIBase
    {
        public delegate void CloseWindowDelegate();
        public delegate void ForegroundWindowDelegate();
        public delegate void ParentWindowHandlerDelegate();
        public delegate void BackWindowToFrontDelegate();

        TabControlWidget _SelectedLauncher;
        string _ApplyLabel = string.Empty;
        string _ApplyAllLabel = string.Empty;
        string _CloseLabel = string.Empty;
        string _Title = string.Empty;
        int _NoOfWidgetsBeingWritten;
        bool _IsCloseRequestFired;
        bool _IsApplyButtonEnabled;
        bool _IsApplyAllButtonEnabled;
        BitmapFrame _Icon;
        public IClientDevice _device;
        public ILogger _log;
        public OperationMode _mode;
        // The dispatcher of the thread that creates the view model, the UI thread.
        Dispatcher _Dispatcher = Dispatcher.CurrentDispatcher;

        /// <summary>
        /// Fires when the FrontView is changed forcibly to the foreground app.
        /// </summary>
        public event ForegroundWindowDelegate ForegroundWindowChanged;
        public event CloseWindowDelegate CloseWindow;
        public event ParentWindowHandlerDelegate ParentWindowHandler;
        /// <summary>
        /// Fires when the Parent window (device), which is in foreground, needs to be get back to 
        /// the front in case
        /// application window, if it was at foreground, goes to the back of the parent.
        /// </summary>
        public event BackWindowToFrontDelegate BackWindowToFront;

        /// <summary>
        /// The base class is constructed with null. Callers assign _device, _log and _mode before use.
        /// </summary>
        public PopupViewModel() : base(null)
        {            
        }

        /// <summary>
        /// The label is read again from the device resources on each get. Without a provider, the
        /// last value read is returned, which starts out empty.
        /// </summary>
        public string ApplyLabel
        {
            get
            {
                if (_device != null && _device.ResourceProvider != null)
                {
                    _ApplyLabel = _device.ResourceProvider.GetString("res_Apply");
                }
                return _ApplyLabel;
            }
        }

        public string ApplyAllLabel
        {
            get
            {
                if (_device != null && _device.ResourceProvider != null)
                {
                    _ApplyAllLabel = _device.ResourceProvider.GetString("res_ApplyAll");
                }
                return _ApplyAllLabel;
            }
        }

        public string CloseLabel
        {
            get
            {
                if (_device != null && _device.ResourceProvider != null)
                {
                    _CloseLabel = _device.ResourceProvider.GetString("res_Close");
                }
                return _CloseLabel;
            }
        }

        /// <summary>
        /// Apply button IsEnabled status
        /// </summary>
        public bool IsApplyButtonEnabled
        {
            get
            {
                return _IsApplyButtonEnabled;
            }
            set
            {
                _IsApplyButtonEnabled = value;
                OnPropertyChanged("IsApplyButtonEnabled");
            }
        }

        /// <summary>
        /// Apply All button IsEnabled status
        /// </summary>
        public bool IsApplyAllButtonEnabled
        {
            get
            {
                return _IsApplyAllButtonEnabled;
            }
            set
            {
                _IsApplyAllButtonEnabled = value;
                OnPropertyChanged("IsApplyAllButtonEnabled");
            }
        }

        public string Title
        {
            get
            {
                return _Title;
            }
        }

        public BitmapFrame Icon
        {
            get
            {
                return _Icon;
            }
        }

        public FrameworkElement Content
        {
            get
            {
                return _SelectedLauncher;
            }
        }

        /// <summary>
        /// Load Icon for the window
        /// </summary>
        void InitializeIcon()
        {
            //Set the popup window's Icon
            _Icon = null;
            // The icon stays null on every failure path, and the failure is only logged.
            if (_device == null)
            {
                _log.Error("PopupViewModel::InitializeIcon: Failed to initialize Icon. Device object is Null", LogType.FileOnly);
                return;
            }

            if (_device.Package == null)
            {
                _log.Error("PopupViewModel::InitializeIcon: Failed to initialize Icon. Package object is Null", LogType.FileOnly);
                return;
            }

            // The using block disposes the stream even if BitmapFrame.Create throws.
            using (Stream icoStream = _device.Package.GetFileStream("SD-D58_NP.ico"))
            {
                if (null != icoStream)
                {
                    _Icon = BitmapFrame.Create(icoStream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                    icoStream.Close();
                }
                else
                    _log.Error("PopupViewModel::InitializeIcon:" + string.Format("Failed to load Image Source. Unable to get stream object for the resource {0}",
                                "SD-D58_NP.ico"), LogType.FileOnly);
            }
        }

        /// <summary>
        /// This method loads the window Title
        /// </summary>
        /// <param name="windowName"></param>
        void InitializeTitle(string windowName)
        {
            // Without a resource provider, the raw window name is used as the title. With a device
            // name "D" and a title "Settings", the result is "D - Settings".
            _Title = (_device == null || _device.ResourceProvider == null) ? windowName : _device.ResourceProvider.GetString(windowName);

            if (_device != null)
            {
                if (!string.IsNullOrEmpty(_device?.DeviceDefinition?.Name))
                {
                    _Title = string.Format("{0} - {1}", _device?.DeviceDefinition?.Name, _Title);
                }
            }
        }

        /// <summary>
        /// Write all hot items of all widgets of a widget set
        /// </summary>
        public virtual void OnApplyAll()
        {
            bool invalidItemsExist = false;

            if (_SelectedLauncher == null)
            {
                _log.Error("PopupViewModel::OnApplyAll: Failed to write all widget items. Select launcher is Null", LogType.FileOnly);
                return;
            }

            if (_SelectedLauncher.Widgets == null)
            {
                _log.Error("PopupViewModel::OnApplyAll: Failed to write all widget items. Widgets is Null", LogType.FileOnly);
                return;
            }
            List<IWidget> widgetsToBeWritten = _SelectedLauncher.Widgets;
            StringBuilder invalidItems = null;

            // Check, if any item (in any widget) has warning messages, 'DO NOT APPLY' that value to the UI.
            // Restore the UI value for that item and mark it as not hot.
            // Show a message window at the end indicating the list of items that has warnings.
            if (widgetsToBeWritten != null)
            {
                invalidItemsExist = IsInvalidHotItemsExist(widgetsToBeWritten, out invalidItems);
            }

            // Invalid items are only reported here. The writes below still run for every dirty
            // widget.
            if (invalidItemsExist)
            {
                // If there are any invalid items, show validation error messagebox
                ShowInvalidItems(invalidItems.ToString());
            }

            // Null entries are logged and skipped, so the other widgets are still written.
            foreach (IWidget widget in widgetsToBeWritten)
            {
                if (widget == null)
                {
                    _log.Error("PopupViewModel::OnApplyAll: Failed to get widget from widgetSet. Widget is Null", LogType.FileOnly);
                    continue;
                }

                WriteWidgetItem(widget);
            }           
        }

        /// <summary>
        /// Write all hot items of ActiveWidget
        /// </summary>
        public virtual void OnApply()
        {
            if (_SelectedLauncher == null)
            {
                _log.Error("PopupViewModel::OnApply: Failed to write widget items. Select launcher is Null", LogType.FileOnly);
                return;
            }

            if (_SelectedLauncher.ActiveWidget == null)
            {
                _log.Error("PopupViewModel::OnApply: Failed to write widget items. Active Widget is Null", LogType.FileOnly);
                return;
            }
            
            List<IWidget> activeWidgets = new List<IWidget>();
            activeWidgets.Add(_SelectedLauncher.ActiveWidget);            

            // Check, if any item (in any widget) has warning messages, 'DO NOT APPLY' that value to the UI.
            // Restore the UI value for that item and mark it as not hot.
            // Show a message window at the end indicating the list of items that has warnings.
            StringBuilder invalidItems;
            // The invalid-item check always runs before the write, so that while closing, invalid
            // values are already reverted when the write is queued.
            if (IsInvalidHotItemsExist(activeWidgets, out invalidItems))
            {
                // If there are any invalid items, show validation error messagebox
                ShowInvalidItems(invalidItems.ToString());
            }

            WriteWidgetItem(_SelectedLauncher.ActiveWidget);
        }

        public virtual void OnCancel()
        {
            if (_SelectedLauncher == null)
            {
                _log.Error("PopupWindow::OnCancel: Failed to close popup window. Select launcher is Null", LogType.FileOnly);
                return;
            }

            // Set before any write starts. With it set, IsInvalidHotItemsExist reverts invalid
            // items instead of keeping them, and the write callbacks close the window once the
            // last pending write answers.
            _IsCloseRequestFired = true;

            if (_SelectedLauncher.IsDirty==true)
            {
                string windowTitle = _device.ResourceProvider.GetString("res_ApplicationTitle");
                // The prompt defaults to Yes, so accepting it applies all pages.
                MessageBoxResult applyResult = _device.ShowMessageBox(_device.ResourceProvider.GetString("res_ApplyMsgbox"), windowTitle, MessageButtons.YesNoCancel, MessageType.Warning, MessageBoxResult.Yes);

                if (applyResult == MessageBoxResult.Yes)
                {
                    // The window closes right away only when nothing is left dirty after the
                    // apply. Otherwise it stays open, and any remaining close comes from the write
                    // callbacks.
                    OnApplyAll();

                    // If there are no invalid fields exist to be corrected by the user
                    if (!_SelectedLauncher.IsDirty && CloseWindow != null)
                    {
                        CloseWindow();
                    }

                    if (BackWindowToFront != null)
                    {
                        BackWindowToFront();
                    }
                }
                else if (applyResult == MessageBoxResult.Cancel)
                {
                    // Cancel resets the flag, so a later Apply neither reverts invalid items nor
                    // closes the window when its writes finish.
                    _IsCloseRequestFired = false;
                    if (ParentWindowHandler != null)
                    {
                        ParentWindowHandler();
                    }
                }
                else
                {
                    // No closes the window without writing, and pending changes are dropped.
                    if (CloseWindow != null)
                    {
                        CloseWindow();
                    }

                    if (BackWindowToFront != null)
                    {
                        BackWindowToFront();
                    }                        
                }
            }
            else
            {
                // Nothing is dirty, so the window closes with no prompt.
                if (CloseWindow != null)
                {
                    CloseWindow();
                }
            }                 
        }

        private void WriteWidgetItem(IWidget widget)
        {
            if (widget == null)
            {
                _log.Error("PopupViewModel::WriteWidgetItem: " + string.Format("Failed to write the parameters. Widget object is Null"), LogType.FileOnly);
                return;
            }

            // A widget with no changes is not written and does not touch the pending-write
            // counter.
            if (!widget.IsDirty)
            {
                return;
            }

            if (widget.Controller == null)
            {
                _log.Error("PopupViewModel::WriteWidgetItem: "+ string.Format("Failed to write the parameters. Widget Controller object is Null"), LogType.FileOnly);
                return;
            }

            if (_device == null)
            {
                _log.Error("PopupViewModel::WriteWidgetItem: " + string.Format("Failed to write the parameters. Device object is Null"), LogType.FileOnly);
                return;
            }

            // Counted before the async write is queued, so the counter holds the number of writes
            // still awaiting a response, across every Apply, Apply all and close.
            System.Threading.Interlocked.Increment(ref _NoOfWidgetsBeingWritten);

            widget.Controller.WriteHotItemsAsync(Priorities.NORMAL, delegate(DpiList<WriteResult> writeResponse)
            {
                // Every response, a null one too, ends a pending write. The close check below
                // relies on it reaching zero after the last write.
                int noOfWidgetsStillBeingWritten = System.Threading.Interlocked.Decrement(ref _NoOfWidgetsBeingWritten);
                if (writeResponse == null)
                {
                    _log.Error("PopupViewModel::WriteWidgetItem: " + string.Format("Failed to write widget items for {0}. Write response is Null", widget), LogType.FileOnly);
                    return;
                }

                bool errorExist = widget.Controller.HandleErrorWarningMessages(writeResponse);

                if (_Dispatcher.CheckAccess())
                {
                    if (errorExist && ForegroundWindowChanged != null)
                    {
                        ForegroundWindowChanged();
                    }

                    // The launcher is null after DisposeTabControlWidget, so a response arriving
                    // after disposal skips the tab style and button updates.
                    if (!widget.IsDirty && _SelectedLauncher != null) //When apply once ,close the window. If apply again, the _SelectedLauncher will be null.
                    {
                        _SelectedLauncher.ClearTabItemHotStyle(widget);
                        SetButtonEnableStatus();
                    }                               
                }
                else
                {
                    _Dispatcher.BeginInvoke(new System.Action(() =>
                    {
                        if (errorExist && ForegroundWindowChanged != null)
                        {
                            ForegroundWindowChanged();
                        }

                        if (!widget.IsDirty && _SelectedLauncher != null) //When apply once ,close the window. If apply again, the _SelectedLauncher will be null.
                        {
                            _SelectedLauncher.ClearTabItemHotStyle(widget);
                            SetButtonEnableStatus();
                        }
                    }));
                }

                // After writing the last widget, close the popup window
                if (_IsCloseRequestFired && noOfWidgetsStillBeingWritten == 0 && CloseWindow != null)
                {
                    CloseWindow();
                }

                if (widget != null && widget.Controller!=null)
                {
                    // Hot items are cleared after the dirty check and the close check, so those
                    // checks still see the widget's state from before the clear.
                    widget.Controller.ClearHotItems(writeResponse);
                }
            });
        }

        private bool IsInvalidHotItemsExist(List<IWidget> widgets, out StringBuilder errorMsg)
        {
            bool invalidItemsExist = false;
            errorMsg = new StringBuilder();

            if (widgets == null)
            {
                // A null list reports no invalid items and gives back an empty builder, never
                // null.
                return invalidItemsExist;
            }

            foreach (Widget widget in widgets)
            {
                if (widget == null || widget.Controller == null || widget.Controller.BindableItemCollection == null)
                {
                    _log.Error("PopupViewModel::IsInvalidHotItemsExist: Failed to get widget from widgetSet. Widget is Null", LogType.FileOnly);
                    continue;
                }

                // Only DataItem entries whose IsInvalidData is true count. Other IDataItem types
                // are never reported.
                List<IDataItem> invalidItems = widget.Controller.BindableItemCollection
                                       .Where((IDataItem d) => d is DataItem && (d as DataItem).IsInvalidData == true).ToList();

                foreach (DataItem invalidItem in invalidItems)
                {
                    if (invalidItem == null)
                    {
                        _log.Error("PopupViewModel::IsInvalidHotItemsExist: " + string.Format("Failed to get invalid item from invalid items for widget {0}. Invalid Item is Null", widget), LogType.FileOnly);
                        continue;
                    }

                    string lblParam = "res_Parameter";
                    // The definition label is preferred, and the item name is used when there is
                    // no definition.
                    string lblItem = invalidItem.Definition == null ? invalidItem.Name : invalidItem.Definition.Label;

                    if (_device != null && _device.ResourceProvider != null)
                    {
                        lblParam = _device.ResourceProvider.GetString(lblParam);
                        lblItem = _device.ResourceProvider.GetString(lblItem);
                    }

                    // Each invalid item adds one line. An item labelled Speed gives "<Parameter
                    // text> : <Speed text> \n".
                    errorMsg.Append(string.Format("{0} : {1} \n", lblParam, lblItem));

                    // The result becomes true on the first invalid item and never goes back to
                    // false.
                    if (!invalidItemsExist)
                    {
                        invalidItemsExist = true;
                    }

                    // Only while closing, an invalid item goes back to its last device value and
                    // loses its hot state and validation error. On a plain Apply the item and its
                    // error stay for the user to correct.
                    if (_IsCloseRequestFired)
                    {
                        // There is no need to show validation error message, if the item is invalid
                        // Because, invalid fields will be defaulted to the last known valid layerValue from device (DeviceValue)
                        // And the editor will be refreshed with the DeviceValue.
                        if (invalidItem.DeviceValue != null)
                        {
                            // A null DeviceValue leaves the entered value in place, but the item
                            // is still marked not hot.
                            invalidItem.Value = invalidItem.DeviceValue;
                        }
                        invalidItem.IsHot = false;

                        
                        // We are removing the error message only if the popup window is cancelled.
                        // When apply is clicked, but invalid field is not fixed by the user, we are showing the error message
                        invalidItem.ValidationError = null;
                    }
                }
            }

            return invalidItemsExist;
        }

        private void ShowInvalidItems(string invalidItems)
        {
            // The message box is shown only when a resource provider exists. ParentWindowHandler
            // is raised in either case.
            string message = "res_CharacterDoesNotMatchInputMask";
            if (_device != null && _device.ResourceProvider != null)
            {
                message = _device.ResourceProvider.GetString("res_CharacterDoesNotMatchInputMask");

                string windowTitle = _device.ResourceProvider.GetString("res_ApplicationTitle");
                _device.ShowMessageBox(string.Format("{0} \n\n{1}", message, invalidItems), windowTitle,
                                                     MessageButtons.Ok, MessageType.Information, MessageBoxResult.OK);
            }

            if (ParentWindowHandler != null)
            {
                ParentWindowHandler();
            }
        }

        private void SetButtonEnableStatus()
        {
            // Both buttons start disabled and are enabled only when a dirty widget is found.
            IsApplyButtonEnabled = false;
            IsApplyAllButtonEnabled = false;
            if (_Dispatcher.CheckAccess())
            {
                if (_SelectedLauncher != null)
                {
                    if (_SelectedLauncher.ActiveWidget != null)
                    {
                        IWidget activeWidget = _SelectedLauncher.ActiveWidget;
                        if (activeWidget != null || !string.IsNullOrEmpty(activeWidget.WidgetName))
                        {
                            IsApplyButtonEnabled = activeWidget.IsDirty;
                        }
                    }

                    // Apply All is enabled only when there are two or more widgets. With a single
                    // page, Apply already covers it.
                    if (_SelectedLauncher.Widgets != null && _SelectedLauncher.Widgets.Count > 1)
                    {
                        foreach (IWidget widget in _SelectedLauncher.Widgets)
                        {
                            if (widget != null && widget.IsDirty)
                            {
                                // One dirty widget is enough, so the loop stops at the first one
                                // found.
                                IsApplyAllButtonEnabled = widget.IsDirty;
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                // Off the dispatcher thread, the same method is queued to run again there, because
                // the setters raise property-change notifications.
                _Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    SetButtonEnableStatus();
                }));
            }
        }
        public bool Launch(string widgetSetName)
        {
            // The icon loads before validation, so it is attempted even when launching fails.
            InitializeIcon();

            if (string.IsNullOrEmpty(widgetSetName))
            {
                _log.Error("PopupViewModel :: Launch : Failed to launch widget. Widget name is null or Empty.", LogType.FileOnly);
                return false;
            }

            if (_device == null)
            {
                _log.Error("PopupViewModel :: Launch : Failed to launch widget. Device object is null.", LogType.FileOnly);
                return false;
            }

            if (_device.UIConfiguration == null)
            {
                _log.Error("PopupViewModel :: Launch : Failed to launch widget. UI Configuration is null.", LogType.FileOnly);
                return false;
            }

            _SelectedLauncher = new TabControlWidget();
            _SelectedLauncher.Logger = _log;
            _SelectedLauncher.Device = _device;
            _SelectedLauncher.Mode = _mode;
            _SelectedLauncher.BuildWidget(widgetSetName);
            InitializeTitle(widgetSetName);

            // These subscriptions are undone in DisposeTabControlWidget.
            _SelectedLauncher.SelectionChanged += OnWidgetSelectionChanged;
            _SelectedLauncher.WidgetHotStateChanged += OnWidgetHotStateChanged;
            // Sets the initial button state from the current dirty flags.
            SetButtonEnableStatus();

            return true;
        }

        void OnWidgetHotStateChanged()
        {
            SetButtonEnableStatus();
        }

        void OnWidgetSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetButtonEnableStatus();
        }

        public void DisposeTabControlWidget()
        {
            if (_SelectedLauncher != null)
            {
                _SelectedLauncher.SelectionChanged -= OnWidgetSelectionChanged;
                _SelectedLauncher.WidgetHotStateChanged -= OnWidgetHotStateChanged;
                // Event handlers are detached before the launcher is disposed and set to null.
                // After that, pending write callbacks see null and skip the UI updates.
                _SelectedLauncher.Dispose();
                _SelectedLauncher = null;
            }
        }
    }
}
