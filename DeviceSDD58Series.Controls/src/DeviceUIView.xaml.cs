/*
 * A WPF user control that shows a device's menu-driven parameter views, with a navigator bar whose
 * template holds a tree and a host for launched widgets, all bound to a DeviceViewModel. The
 * device constructor merges a theme dictionary from the device package, and Initialize then builds
 * the view model for a named menu group; most handlers use ViewModel without a null check, so they
 * expect Initialize to have run. Tree selections raise the private MenuSelected event, whose
 * handler either moves launcher flags on group nodes or launches the chosen menu, offering first
 * to write pending edits. Mouse handlers set the _CheckNavigation and _CheckTreeNavigation flags,
 * and the selection handlers read them. Dispose unhooks handlers, unregisters the named children
 * and disposes the view model.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Threading;

using uDPI;
using uDPI.Log;
using uDPI.Core;
using uDPI.UI;
using uDPI.Common;
using uDPI.Device;
using uDPI.Delegates;
using uDPI.DataTypes;

namespace DeviceSDD58Series.Controls
{
    /// <summary>
    /// Interaction logic for DeviceUIView.xaml
    /// </summary>
    public partial class DeviceUIView : UserControl, IDeviceUIView, IDisposable
    {
        /// <summary>
        /// Signature of the MenuSelected event; the argument is the tree node whose view should
        /// open.
        /// </summary>
        public delegate void OutlookBarTreeView_Selected(MenuDefinitionData menuSelected);

        /// <summary>
        /// Backing delegate for MenuSelected. The tree handlers invoke it directly. The default
        /// constructor adds OnNavigatorBarMenuSelected to it, and Dispose removes that handler
        /// again.
        /// </summary>
        private OutlookBarTreeView_Selected _MenuSelected;
        public event OutlookBarTreeView_Selected MenuSelected
        {
            add { _MenuSelected += value; }
            remove { _MenuSelected -= value; }
        }

        /// <summary>
        /// Raised by OnCancel when at least one handler is attached.
        /// </summary>
        public event CloseEventDelegate Close;

        private IClientDevice _Device;
        private ILogger _Log;
        private IDPIPackage _Package;
        /// <summary>
        /// Set to true when the deferred save prompt runs and reset to false at every preview
        /// mouse-down on the navigator bar. While it is true, OnTreeViewSelected and
        /// OnNavigatorBarSelectionChanged ignore selections.
        /// </summary>
        private bool _CheckNavigation;
        /// <summary>
        /// Set by a left mouse click and consumed by OnTreeViewSelected the next time a group node
        /// with children is selected; in that case it moves the launcher flag instead of launching.
        /// </summary>
        private bool _CheckTreeNavigation;
        /// <summary>
        /// Snapshot of the navigator bar's SelectedIndex, taken at each preview mouse-down.
        /// </summary>
        private int _SelectedIndex;
        private DeviceViewModel _ViewModel;

        public DeviceViewModel ViewModel {
            get { return _ViewModel; }
            set
            {
                // Null is ignored, so the ViewModel setter can never clear the view model; Dispose
                // clears the field itself.
                if (value != null)
                {
                    _ViewModel = value;
                    DataContext = value;
                    navigatorBar.DataContext = value;
                }
            }
        }

        /// <summary>
        /// Wires the menu handler and makes Tab cycle inside this control. _Device and _Log stay
        /// unset, so only the device constructor prepares the control for Initialize.
        /// </summary>
        public DeviceUIView()
        {
            InitializeComponent();

            MenuSelected += new OutlookBarTreeView_Selected(OnNavigatorBarMenuSelected);

            KeyboardNavigation.SetTabNavigation(this, KeyboardNavigationMode.Cycle);
        }

        /// <summary>
        /// Chains to the default constructor first, so the XAML parts exist before the theme
        /// dictionary is merged into Resources.
        /// </summary>
        public DeviceUIView(IClientDevice device, ILogger logger)
            : this()
        {
            _Log = logger;
            _Device = device;
            _Package = _Device.Package;

            InitializeControlDictionary();
        }

        /// <summary>
        /// Returns false and logs an error when the device, its UI configuration or the menu group
        /// for menuName is missing; in those cases the existing ViewModel is left as it was.
        /// Otherwise it replaces the view model through the setter, which also rebinds the
        /// DataContexts, loads the header section and returns true.
        /// </summary>
        public bool Initialize(string menuName)
        {
            bool status = false;

            if (_Device == null)
            {
                _Log.Error("DeviceView::Initialize: Failed to initialize the view. Device Pinter is null");
                return status;
            }

            if (_Device.UIConfiguration == null)
            {
                _Log.Error("DeviceView::Initialize: Failed to initialize the view. UI Configuration Pinter is null");
                return status;
            }
            //Get the menu group definition for given menu name
            uDPI.Common.MenuGroupDefinition menu = _Device.UIConfiguration.GetMenuGroupDefinition(menuName);
            if (menu == null)
            {
                _Log.Error(string.Format("DeviceView::Initialize: Failed to initialize the view. MenuGroupDefinition is not found for the menu {0}", menuName));
                return status;
            }

            status = true;

            //Create a new view model and pass the menu definition and device
            ViewModel = new DeviceViewModel(menu, _Device, _Log);
            // Runs after the assignment, so the header is loaded into the view model that the
            // control is now bound to.
            ViewModel.LoadHeaderSection();

            return status;
        }

        /// <summary>
        /// Refresh the items of the active widget the active device view.
        /// </summary>
        public void Refresh()
        {
            // Before Initialize succeeds there is no view model, and Refresh does nothing.
            if (ViewModel == null)
                return;

            ViewModel.Refresh();
        }

        /// <summary>
        /// Check for it has any dirty Items, if has ask the user to write or clear the dirty items
        /// </summary>
        public bool PrepareToRelease()
        {
            // Ask for save file it is dirty
            bool status = true;

            if (!IsDirty)
                return status;

            if (_Device == null || _Device.ResourceProvider == null)
                return status;

            string messageResource = _Device.ResourceProvider.GetString("res_ApplyMsgbox");
            string title = _Device.ResourceProvider.GetString("res_ApplicationTitle");
            var msgboxResult = _Device.ShowMessageBox(messageResource, title, MessageButtons.YesNo, MessageType.Question, uDPI.Common.MessageBoxResult.Yes);

            // Save document
            if (msgboxResult == uDPI.Common.MessageBoxResult.Yes)
            {
                if (ViewModel != null && ViewModel.SelectedLauncher != null)
                {
                    // Loop the active launcher's Widget collection to get all the Dirty Items.
                    UIWidgetCollection widgetCollection = (ViewModel.SelectedLauncher as IWidget).Widgets;
                    DpiList<WriteSpecifier> dirtyItems = new DpiList<WriteSpecifier>();
                    // Starts as Interaction, and each dirty widget overwrites it. The write
                    // therefore uses the mode of the last dirty widget in collection order. For
                    // example, with dirty widgets A and then B, B's Mode is used.
                    OperationMode operationMode = OperationMode.Interaction;

                    foreach (IWidget widget in widgetCollection)
                    {
                        if (widget != null && widget.IsDirty)
                        {
                            operationMode = widget.Mode;
                            dirtyItems.AddRange(widget.Controller.GetHotItems());
                        }
                    }

                    var context = new OperationContext()
                    {
                        OperationMode = operationMode,
                        Priority = Priorities.Normal,
                    };

                    // The completion callback does nothing. The wait's outcome is not checked, so
                    // a write still running after 8 seconds does not change the returned status.
                    var writeStatus = _Device.Write(context, dirtyItems, (writeResult) => { }, null, null);
                    writeStatus.AsyncWaitHandle.WaitOne(8000);
                }
            }
            return status;
        }

        /// <summary>
        /// Sets the view model's flags on the caller's thread, then queues the enable-state changes
        /// for every tab-control launcher and every device widget on this control's dispatcher,
        /// because those are UI elements.
        /// </summary>
        public void OnOnlineStateChanged(bool state)
        {
            ViewModel.IsOnlineStateChangeFired=true;
            ViewModel.IsEnabled = state;
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                // The foreach casts each element of WidgetSetLauncherMap to TabControlWidget, so
                // the map must hold only that type or nulls.
                foreach (TabControlWidget tabControlWidget in ViewModel.WidgetSetLauncherMap)
                {
                    if (tabControlWidget != null)
                        tabControlWidget.SetControlState(state);
                }

                if (_Device != null && _Device.WidgetCollection != null)
                {
                    // Covers every widget controller the device knows, including widgets not
                    // hosted by the current launcher.
                    foreach (IWidgetController controller in _Device.WidgetCollection)
                    {
                        if (controller == null || controller.Widget == null)
                            continue;

                        IWidget widget = controller.Widget;
                        if (widget == null)
                        {
                            _Log.Error("DeviceView::OnOnlineStateChanged: Failed to typecast widget as IWidget. Widget is Null");
                            continue;
                        }


                        widget.SetEnableState(state);
                    }
                }
            }));
        }

        /// <summary>
        /// Reads the theme file named in the package info from the device package, parses it with
        /// XamlReader and merges it into this control's resources. It returns silently when any
        /// link in the device, definition or package chain is null, and only a null stream is
        /// logged. A root element that is not a ResourceDictionary makes the cast throw.
        /// </summary>
        private void InitializeControlDictionary()
        {
            if(_Device == null || _Device.DeviceDefinition == null || _Device.Package == null ||
                _Device.DeviceDefinition.PacakgeInfo == null)
                return;
            using (Stream stream = _Device.Package.GetFileStream(_Device.DeviceDefinition.PacakgeInfo.Theme))
            {
                if (stream != null)
                {
                    ResourceDictionary rd = (ResourceDictionary)System.Windows.Markup.XamlReader.Load(stream);
                    Resources.MergedDictionaries.Add(rd);
                    stream.Close();
                }
                else
                    _Log.Error("DeviceView:: InitializeControlDictionary : Failed to load Theme file.");
            }

        }

        /// <summary>
        /// Handles MenuSelected. Group nodes with children only have their launcher flags adjusted.
        /// For any other node, the tab index is set and the node is launched. If the current
        /// launcher is dirty, the launch is deferred behind a Yes/No prompt; otherwise the current
        /// launcher's widgets are removed first.
        /// </summary>
        private void OnNavigatorBarMenuSelected(MenuDefinitionData currentMenu)
        {
            // Selecting a group opens nothing. When the previously selected menu is also a group,
            // the new group's first child becomes the launcher and the old selection stops being
            // one.
            if (currentMenu != null && currentMenu.Children != null && currentMenu.Children.Count()>0)
            {
                if (ViewModel.SelectedMenu != null && ViewModel.SelectedMenu.Children != null && ViewModel.SelectedMenu.Children.Count() > 0)
                {
                    currentMenu.Children[0].IsLauncher = true;
                    ViewModel.SelectedMenu.IsLauncher = false;
                }
               return;
            }
            // Called before any launch path, including the deferred one.
            ViewModel.SetTabItemIndex();
            
                try
                {
                    if (ViewModel.SelectedLauncher != null)
                    {
                        if ((ViewModel.SelectedLauncher as TabControlWidget).IsDirty)
                        {

                            // The prompt is queued on the current thread's dispatcher, so it
                            // appears after this selection event finishes. _CheckNavigation is set
                            // first so that selection events arriving while the prompt is open are
                            // ignored until the next preview mouse-down. Exceptions thrown inside
                            // this action are not caught by the surrounding try.
                            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                            {
                                _CheckNavigation = true;

                                if (_Device == null || _Device.ResourceProvider == null)
                                    return;

                                string messageResource = _Device.ResourceProvider.GetString("res_ApplyMsgbox");
                                string title = _Device.ResourceProvider.GetString("res_ApplicationTitle");
                                var msgboxResult = _Device.ShowMessageBox(messageResource, title, MessageButtons.YesNo, MessageType.Question, uDPI.Common.MessageBoxResult.Yes);

                                // Save document
                                if (msgboxResult == uDPI.Common.MessageBoxResult.No)
                                {
                                    ViewModel.ClearHotItems();
                                    ViewModel.LaunchWidget(currentMenu);
                                    return;
                                }
                                else if (msgboxResult == uDPI.Common.MessageBoxResult.Yes)
                                {
                                    ViewModel.WriteAllWidgetItems();
                                }
                                else
                                {
                                    ViewModel.ClearHotItems();

                                    TabControlWidget tabControl = ViewModel.SelectedLauncher as TabControlWidget;
                                    if (tabControl != null && !tabControl.IsDirty)
                                        tabControl.ClearTabControlHotStyle();
                                }
                                (ViewModel.SelectedLauncher as TabControlWidget).RemoveAll();
                                // The launch for the Yes and other-result paths, after the old
                                // launcher's widgets are removed.
                                ViewModel.LaunchWidget(currentMenu);
                            }));
                        }
                        else
                        {
                            (ViewModel.SelectedLauncher as TabControlWidget).RemoveAll();
                            ViewModel.LaunchWidget(currentMenu);
                        }
                    }
                    else
                    {
                        ViewModel.LaunchWidget(currentMenu);
                    }
                }
                catch (Exception ex)
                {
                    // Logs the inner exception's message when there is one, otherwise the
                    // exception's own message, and then swallows the exception.
                    _Log.Fatal("DeviceView :: NavigatorBar_MenuSelected : Exception while navigating " + (ex.InnerException != null ? ex.InnerException.Message : ex.Message));
                }
            }

        /// <summary>
        /// Handles tree selection. The widget stack is cleared first, on every call. A menu item is
        /// raised as MenuSelected directly. For a group node with children, a preceding mouse click
        /// moves the launcher flag to its first child without launching; otherwise the first child
        /// is raised instead. Nothing happens while _CheckNavigation is set. For example, expanding
        /// group G by clicking marks G's first child as launcher, while selecting G by keyboard
        /// launches that child.
        /// </summary>
        private void OnTreeViewSelected(object sender, RoutedEventArgs e)
        {
            ViewModel.WidgetStack.Clear();
            if (_MenuSelected != null)
            {
                TreeView treeView = sender as TreeView;
                if (treeView != null)
                {
                    if (treeView.SelectedItem != null)
                    {
                        if (ViewModel != null && !_CheckNavigation)
                        {
                            MenuDefinitionData selectedData = treeView.SelectedItem as MenuDefinitionData;
                            if (selectedData != null)
                            {
                                if (selectedData.IsMenuItem)
                                {
                                    _MenuSelected.Invoke(selectedData);
                                }
                                else
                                {
                                    if (selectedData.Children.Count() > 0 && _CheckTreeNavigation)
                                    {
                                        _CheckTreeNavigation = false;
                                        // Clears every child's flag first, so only the first child
                                        // ends up marked as launcher.
                                        selectedData.Children.ForEach(C => { C.IsLauncher = false; });
                                        selectedData.Children[0].IsLauncher = true;
                                        ViewModel.SelectedMenu.IsLauncher = false;
                                    }
                                    else
                                    {
                                        if (!selectedData.IsMenuItem && selectedData.Children.Count() > 0)
                                        {
                                            // A group node with no children opens nothing.
                                            _MenuSelected.Invoke(selectedData.Children[0]);
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Both apply flags are cleared before the write of the active widget's items starts.
        /// </summary>
        private void OnApply(object sender, RoutedEventArgs e)
        {
            ViewModel.ApplyEnable = ViewModel.ApplyAllEnable = false;
            ViewModel.WriteActiveWidgetItems();
           
        }

        /// <summary>
        /// Same as OnApply, but writes the items of every widget rather than the active one.
        /// </summary>
        private void OnApplyAll(object sender, RoutedEventArgs e)
        {
            ViewModel.ApplyEnable = ViewModel.ApplyAllEnable = false;
            ViewModel.WriteAllWidgetItems();
        }

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            if (Close != null)
            {
                Close();
            }
        }

        /// <summary>
        /// Each press on the navigator bar unblocks navigation and records the current index. If
        /// the click lands on a tab control showing a MenuDefinitionData, that content is marked as
        /// a menu item.
        /// </summary>
        private void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _SelectedIndex = navigatorBar.SelectedIndex;
            _CheckNavigation = false;

            TabControl tabControl = e.Source as TabControl;
            if (tabControl != null)
            {
                if (tabControl.SelectedContent != null)
                {
                    if (ViewModel != null && !_CheckNavigation)
                    {
                        MenuDefinitionData selectedData = tabControl.SelectedContent as MenuDefinitionData;
                        if (selectedData != null)
                        {
                            selectedData.IsMenuItem = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lets the next group selection in the tree move the launcher flag instead of launching.
        /// </summary>
        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _CheckTreeNavigation = true;
        }

        /// <summary>
        /// Swallows Ctrl+Tab and Ctrl+Shift+Tab, which otherwise switch tabs in a WPF TabControl.
        /// The modifiers are compared exactly, so combinations that add Alt are not swallowed.
        /// </summary>
        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
             if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.Tab)
             {
                 e.Handled = true;
             }
             if (Keyboard.Modifiers == (ModifierKeys.Control | ModifierKeys.Shift) && e.Key == Key.Tab)
             {
                 e.Handled = true;
             }
           
        }

        /// <summary>
        /// Content that becomes selected while navigation is not blocked is marked as not being a
        /// menu item, which is the reverse of the preview mouse-down handler.
        /// </summary>
        private void OnNavigatorBarSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabControl tabControl = e.Source as TabControl;
            if (tabControl != null)
            {
               
                if (tabControl.SelectedContent != null)
                {
                    if (ViewModel != null && !_CheckNavigation)
                    {
                        MenuDefinitionData selectedData = tabControl.SelectedContent as MenuDefinitionData;
                        if (selectedData != null)
                        {
                            selectedData.IsMenuItem = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// False when there is no view model or launcher; otherwise the active launcher's own dirty
        /// state.
        /// </summary>
        private bool IsDirty
        {
            get
            {
               if(ViewModel==null||ViewModel.SelectedLauncher==null)
               {
                    return false;
               }
               return (ViewModel.SelectedLauncher as IWidget).IsDirty;
            }
        }

        /// <summary>
        /// When the tree loads, it searches only the first top-level node. Each grandchild flagged
        /// IsFirstInGroup is selected and raised through MenuSelected in order, so with several
        /// such flags the last one is launched last. Containers that have not been generated yet
        /// come back null and are skipped.
        /// </summary>
        private void OntvNavigationLoaded(object sender, RoutedEventArgs e)
        {
            TreeView treeview = navigatorBar.Template.FindName("tvNavigation", navigatorBar) as TreeView;
            if (treeview == null)
                return;
            TreeViewItem treeViewItem = (TreeViewItem)treeview.ItemContainerGenerator.ContainerFromIndex(0);
            if (treeViewItem == null)
                return;
            foreach (object childItem in treeViewItem.Items)
            {
                TreeViewItem childTreeItem = treeViewItem.ItemContainerGenerator.ContainerFromItem(childItem) as TreeViewItem;
                
                if (childTreeItem != null && childTreeItem.Items.Count>0)
                {
                    
                    foreach(object grandChildItem in childTreeItem.Items)
                    {
                        TreeViewItem grandChildTreeItem = childTreeItem.ItemContainerGenerator.ContainerFromItem(grandChildItem) as TreeViewItem;
                        if (grandChildTreeItem != null && (grandChildItem as MenuDefinitionData).IsFirstInGroup)
                        {
                            grandChildTreeItem.IsSelected = true;
                            _MenuSelected.Invoke(grandChildItem as MenuDefinitionData);
                            
                        }

                    }

                }
            }
           

        }

        #region Dispose

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Runs the cleanup only when disposing is true. Event handlers are detached before
        /// navigatorBar is set to null, because the later block nulls the reference the detaching
        /// needs.
        /// </summary>
        void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (navigatorBar != null)
                { 
                    TreeView tree = navigatorBar.Template.FindName("tvNavigation", navigatorBar) as TreeView;
                    if (tree != null)
                    {
                        // Only the container of the tree's current item has the Selected handler
                        // removed.
                        TreeViewItem item = tree.ItemContainerGenerator.ContainerFromItem(tree.Items.CurrentItem) as TreeViewItem;
                        if (item != null)
                            item.Selected -= new RoutedEventHandler(OnTreeViewSelected);
                    }
                    MenuSelected -= new OutlookBarTreeView_Selected(OnNavigatorBarMenuSelected);
                    navigatorBar.PreviewMouseLeftButtonDown -= new MouseButtonEventHandler(OnPreviewMouseLeftButtonDown);
                     navigatorBar.PreviewKeyDown -= new KeyEventHandler(OnPreviewKeyDown);
                }

                if (gdParameter != null)
                {
                    gdParameter.Children.Remove(navigatorBar);
                    // Each child is removed from the grid and its name is unregistered from the
                    // control's name scope before its field is cleared. The grid itself is
                    // unregistered last.
                    UnregisterName("navigatorBar");
                    navigatorBar = null;
                    gdParameter.Children.Remove(viewHost);
                    UnregisterName("viewHost");
                    viewHost = null;
                    UnregisterName("gdParameter");
                    gdParameter = null;
                }

                if (ViewModel != null)
                {
                    ViewModel.Dispose();
                    _ViewModel = null;
                }
                _Device = null;
                _Package = null;
            }

        }

        #endregion
    }
}
