/*
 * Backs the device view: it builds a menu tree from a menu-group definition, opens one tab-control
 * widget per selected menu, and tracks popup and method overlays. The constructor subscribes to
 * the device's popup, method and language events, and Dispose removes those handlers. Tab widgets
 * are cached by menu name. Each overlay is pushed on a shared stack when shown and popped when
 * closed, and the stack top decides which overlay is current and whether the main view stays
 * disabled. Apply and Apply All follow the dirty state of the tab widgets. Writes run
 * asynchronously, and their callbacks refresh the button state when they finish.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using uDPI.Common;
using uDPI.Configuration;
using uDPI.Core;
using uDPI.Data;
using uDPI.Delegates;
using uDPI.Device;
using uDPI.Localization;
using uDPI.Log;
using uDPI.UI;
using System.Collections;

namespace DeviceSDD58Series.Controls
{
    /// <summary>
    /// View model for one device view. Most state is reached through _SelectedLauncher, which the
    /// code casts to TabControlWidget, TabControl or IWidget depending on the member it needs.
    /// </summary>
    public class DeviceViewModel : DPIBase
    {

         /// <summary>
         /// Method overlay currently shown; it is set when a method opens and replaced by whatever
         /// MethodOverlay is left on top of _WidgetStack when overlays close.
         /// </summary>
         object _SelectedMethodOverlay;
         object _TreeSelectedItem;
         /// <summary>
         /// Popup overlay currently shown; after a close it becomes the topmost Overlay still on
         /// _WidgetStack, or null.
         /// </summary>
         object _SelectedOverlay;
         /// <summary>
         /// Tab-control widget of the selected menu, set by LaunchWidget; null until the first
         /// launch, and most methods return early while it is null.
         /// </summary>
         object _SelectedLauncher;
         object _HeaderContent;
         /// <summary>
         /// Starts true and goes false whenever an overlay is pushed; only the close handlers set
         /// it back to true.
         /// </summary>
         bool _DeviceViewEnabled = true;
         /// <summary>
         /// Cleared while a method overlay is open and restored to true when any method overlay
         /// closes.
         /// </summary>
         bool _OverlayEnable = true;
         public bool _ApplyEnable;
         public bool _ApplyAllEnable;
         /// <summary>
         /// Index of the active widget within the launcher's Widgets list, written by
         /// SetTabItemIndex and applied by SetFocusedTabItem.
         /// </summary>
         int _TabSelectedIndex;
         /// <summary>
         /// When true, LaunchWidget passes _IsEnabled to SetControlState on each newly built
         /// widget. Cached widgets are not touched by that step.
         /// </summary>
         bool _IsOnlineStateChangeFired;
         bool _IsEnabled;
         /// <summary>
         /// Set at the start of Dispose so that write callbacks arriving later return without
         /// touching released state.
         /// </summary>
         bool _IsDisposed = false;

        MenuDefinitionData _MenuList;
        IClientDevice _Device;
        IResourceProvider _ResourceProvider;
        IDPIPackage _Package;
        Overlay _Overlay;
        /// <summary>
        /// Holds Overlay and MethodOverlay instances in the order they were opened, with the most
        /// recent on top. Enumerating a Stack goes from top to bottom.
        /// </summary>
        Stack _WidgetStack;
        MethodOverlay _MethodOverlay;
        /// <summary>
        /// Cache of tab-control widgets keyed by menu name, so that reselecting a menu reuses its
        /// widget instead of building it again.
        /// </summary>
        TabControlWidgetCollection _WidgetSetLauncherMap;
        MenuDefinitionData _SelectedMenu;
        /// <summary>
        /// Operation mode string from the menu group; only the exact value "Online" selects online
        /// mode in LaunchWidget.
        /// </summary>
        string _Mode;

        /// <summary>
        /// Assigned by LaunchWidget after the launcher is switched, and disposed together with the
        /// view model.
        /// </summary>
        public MenuDefinitionData SelectedMenu
        {
            get { return _SelectedMenu; }
            set { _SelectedMenu = value; }
        }

        /// <summary>
        /// Setting this raises no change notification and does not move the selection;
        /// SetFocusedTabItem applies an index to the control.
        /// </summary>
        public int TabSelectedIndex
        {
            get { return _TabSelectedIndex; }
            set { _TabSelectedIndex = value; }
        }
        public Stack WidgetStack
        {
            get { return _WidgetStack; }
            set { _WidgetStack = value; }
        }
        public object SelectedLauncher
        {
            get { return _SelectedLauncher; }
            set
            {
                _SelectedLauncher = value;
                OnPropertyChanged("SelectedLauncher");
            }
        }

        public object SelectedOverlay
        {
            get { return _SelectedOverlay; }
            set
            {
                _SelectedOverlay = value;
                OnPropertyChanged("SelectedOverlay");
            }
        }

        public object SelectedMethodOverlay
        {
            get { return _SelectedMethodOverlay; }
            set
            {
                _SelectedMethodOverlay = value;
                OnPropertyChanged("SelectedMethodOverlay");
            }
        }

        /// <summary>
        /// Gets or sets the layout.
        /// </summary>
        /// <value>
        /// The layout.
        /// </value>
        public MenuDefinitionData MenuList
        {
            get
            {
                return _MenuList;
            }
            set
            {
                _MenuList = value;
                OnPropertyChanged("MenuList");
            }
        }

        public object TreeSelectedItem
        {
            get { return _TreeSelectedItem; }
            set
            {
                _TreeSelectedItem = value;
                OnPropertyChanged("TreeSelectedItem");
            }
        }

        public bool DeviceViewEnabled
        {
            get { return _DeviceViewEnabled; }
            set
            {
                _DeviceViewEnabled = value;
                OnPropertyChanged("DeviceViewEnabled");
            }
        }

        /// <summary>
        /// Read only by LaunchWidget, to decide whether a new widget gets the stored enabled state.
        /// </summary>
        public bool IsOnlineStateChangeFired
        {
            get { return _IsOnlineStateChangeFired; }
            set { _IsOnlineStateChangeFired = value; }
        }

        public bool IsEnabled
        {
            get { return _IsEnabled; }
            set { _IsEnabled = value; }
        }

        /// <summary>
        /// Unlike DeviceViewEnabled, this setter raises no property-changed notification.
        /// </summary>
        public bool OverlayEnable
        {
            get { return _OverlayEnable; }
            set { _OverlayEnable = value; }
        }

        public bool ApplyEnable
        {
            get
            {
                return _ApplyEnable;
            }
            set
            {
                _ApplyEnable = value;
                OnPropertyChanged("ApplyEnable");
            }
        }

        /// <summary>
        /// Gets or sets the value indicates whether apply all button enable.
        /// </summary>
        public bool ApplyAllEnable
        {
            get
            {

                return _ApplyAllEnable;
            }
            set
            {
                _ApplyAllEnable = value;
                OnPropertyChanged("ApplyAllEnable");
            }
        }

        /// <summary>
        /// Gets or sets the apply button content.
        /// </summary>
        public string ApplyBtnContent { get; set; }

        /// <summary>
        /// Gets or sets the apply all button content.
        /// </summary>
        public string ApplyAllBtnContent { get; set; }

        /// <summary>
        /// Gets or sets the cancel button content.
        /// </summary>
        public string CancelBtnContent { get; set; }

        /// <summary>
        /// Gets or sets the widget launcher map.
        /// </summary>
        public TabControlWidgetCollection WidgetSetLauncherMap
        {
            get { return _WidgetSetLauncherMap; }
            set { _WidgetSetLauncherMap = value; }
        }

        public object HeaderContent
        {
            get { return _HeaderContent; }
            set
            {
                _HeaderContent = value;
                OnPropertyChanged("HeaderContent");
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceViewModel"/> class.
        /// </summary>
        /// <param name="menuGroup">The menu group.</param>
        /// <param name="device">The device.</param>
        /// <param name="logger">The logger.</param>
        public DeviceViewModel(MenuGroupDefinition menuGroup, IClientDevice device, ILogger logger)
            : base(logger)
        {
            // _Log is assigned here as well as passed to the base constructor, and the logging
            // calls in this class go through it.
            _Log = logger;
            _MenuList = new MenuDefinitionData();
            _Device = device;
            _ResourceProvider = device.ResourceProvider;
            _Mode = menuGroup.Mode;
            _Package = device.Package;
            // Must run after _ResourceProvider and _Package are set, because AddSubElements
            // translates labels through the former and loads icons through GetImageSource, which
            // needs the latter.
            AddSubElements(_MenuList, menuGroup.Children);
            // Fills the button captions once at construction; OnLanguageChanged refills them when
            // the culture changes.
            ApplyLabels();
            _WidgetStack = new System.Collections.Stack();

            _WidgetSetLauncherMap = new TabControlWidgetCollection();

            // These handlers are removed in Dispose; until then every ShowPopup or ShowMethod
            // raised by the device opens a new overlay here.
            _Device.FrameUi.ShowPopup += ShowOverlay;
            _Device.FrameUi.ShowMethod += ShowMethodOverlay;

            device.ResourceProvider.LanguageChanged += OnLanguageChanged;
        }

        /// <summary>
        /// Loads the header section widget.
        /// </summary>
        public void LoadHeaderSection()
        {
            // The definition name must match the AC constant exactly to load the AC header; every
            // other name, including the DC one, loads the DC header.
            IWidgetLauncher header = new WidgetPlaceHolderControl();
            header.Device = _Device;

            //Loads the Ac header widget if the device is Ac, else loads the dc header widget.
            if (_Device.DeviceDefinition.Name == DeviceSd58Series.HartAcDevice)
            {
                header.Launch("HeaderWidgetAC", _Mode);
            }
            else
            {
                header.Launch("HeaderWidgetDC", _Mode);
            }
            // The launcher held here is what Dispose later disposes as the header.
            HeaderContent = header;
        }

        /// <summary>
        /// Launches the widget.
        /// </summary>
        /// <param name="selectedMenu">The selected menu.</param>
        public void LaunchWidget(MenuDefinitionData selectedMenu)
        {
            TabControlWidget widget = null;
           
                // On a cache hit the existing widget is reinitialized and its tabs refreshed. Its
                // event handlers were attached when it was built, so they are not attached again.
                // selectedMenu must not be null because its Name is read here.
                if (_WidgetSetLauncherMap != null && _WidgetSetLauncherMap.Contains(selectedMenu.Name))
                {
                    widget = this._WidgetSetLauncherMap[selectedMenu.Name];
                    widget.Initialize();
                    widget.RefreshTabItems();
                }
                else
                {
                    widget = new TabControlWidget();

                    widget.Name = selectedMenu.Name;
                    widget.Logger = _Log;
                    widget.Device = _Device;
                    // The comparison is exact and case-sensitive, so a mode such as "online" falls
                    // through to Offline.
                    if (_Mode == "Online")
                    {
                        widget.Mode = uDPI.Common.OperationMode.Online;
                    }
                    else
                    {
                        widget.Mode = uDPI.Common.OperationMode.Offline;
                    }

                    widget.BuildWidget(selectedMenu.Name);
                    widget.SelectionChanged += OnSelectionChanged;
                    widget.WidgetHotStateChanged += OnWidgetHotStateChanged;
                    _WidgetSetLauncherMap.Add(widget);
                    // Only widgets built after an online-state change receive the stored enabled
                    // state here.
                    if (_IsOnlineStateChangeFired)
                        widget.SetControlState(_IsEnabled);
                }
            
            // The launcher is switched before SetActionAreaStatus runs, because that method reads
            // _SelectedLauncher to decide which buttons to enable.
            SelectedLauncher = widget;
            SetActionAreaStatus();
            this._SelectedMenu = selectedMenu;
        }

        /// <summary>
        /// Every call creates a new overlay and pushes it. _Overlay keeps only the latest one,
        /// while the stack keeps all of them for closing and disposal.
        /// </summary>
        void ShowOverlay(string popupName)
        {
            _Overlay = new Overlay(_Device, _Log);
            _Overlay.Launch(popupName, _Mode);
            _Overlay.CloseOverlayClicked += OnOverlayClosed;
            SelectedOverlay = _Overlay;
            _WidgetStack.Push(_Overlay);
            // The main view stays disabled until the stack empties again in one of the close
            // handlers.
            DeviceViewEnabled = false;
        }
        void ShowMethodOverlay(string methodPopupName)
        {
            // If any of these is missing, the method is logged and nothing is pushed, so the view
            // state stays as it was.
            if(_Device == null || _Device.ResourceProvider == null || _Device.UIConfiguration == null || _Device.ControlFactory == null)
            {
                _Log.Error(string.Format("DeviceViewModel :: ShowMethodOverlay : Failed to launch method widget for {0}. Device or Configuration is Null", methodPopupName), LogType.Source);
                return;
            }
            _MethodOverlay = new MethodOverlay(_Device, _Log);
            _MethodOverlay.LaunchMethodWidget(methodPopupName, _Mode);
            _MethodOverlay.CloseMethodOverlayClicked += OnCloseMethodOverlayClicked;
            SelectedMethodOverlay = _MethodOverlay;
            _WidgetStack.Push(_MethodOverlay);
            // Disables both the main view and the popup overlay beneath.
            // OnCloseMethodOverlayClicked sets OverlayEnable back to true.
            DeviceViewEnabled = OverlayEnable = false;
        }

        /// <summary>
        /// Refreshes the active widget.
        /// </summary>
        public void Refresh()
        {
            // Refreshes the active widget's items through its controller and then asks the device
            // to refresh its widgets. It logs and stops when there is no launcher or no active
            // widget.
            if (SelectedLauncher == null || (SelectedLauncher as TabControlWidget).ActiveWidget == null)
            {
                _Log.Error("DeviceViewModel::RefreshActiveWidget:Parameterize View Model is null", LogType.Source);
                return;
            }
            
            Widget dtmWidget = (SelectedLauncher as TabControlWidget).ActiveWidget as Widget;
            if (dtmWidget == null || dtmWidget.Controller == null)
            {
                _Log.Error("DeviceViewModel::RefreshActiveWidget:Parameterize Active Widget is null", LogType.Source);
                return;
            }
            dtmWidget.Controller.RefreshWidgetItems();
            if (_Device != null)
            {
               _Device.RefreshWidgets();
            }
        }

        /// <summary>
        /// Gets the image source.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns></returns>
        protected ImageSource GetImageSource(string fileName)
        {
            // Returns null, after logging, when there is no package or the package yields no
            // stream for fileName.
            if (_Package == null)
            {
                _Log.Error("DeviceViewModel::GetImageSource: _DtmUIApplication or _Package Pointer is NULL", LogType.Source);
                return null;
            }

            BitmapImage imageSource = null;
            using (Stream stream = _Package.GetFileStream(fileName))
            {
                if (stream == null)
                {
                    _Log.Error(string.Format("DeviceViewModel::GetImageSource:Failed to load Image Source. Unable to get stream object for the resource {0}", fileName), LogType.Source);
                    return null;
                }
                imageSource = new BitmapImage();
                imageSource.BeginInit();
                // OnLoad makes EndInit read the whole stream into the bitmap, so the stream can be
                // closed when the using block ends. Freeze makes the image read-only so it can be
                // shared across threads.
                imageSource.CacheOption = BitmapCacheOption.OnLoad;
                imageSource.StreamSource = stream;
                imageSource.EndInit();
                imageSource.Freeze();
                stream.Close();
            }
            return imageSource;
        }

        /// <summary>
        /// Adds the sub elements.
        /// </summary>
        /// <param name="menuList">The menu list.</param>
        /// <param name="menuCollection">The menu collection.</param>
        /// <returns></returns>
        MenuDefinitionData AddSubElements(MenuDefinitionData menuList, ReadOnlyObservableConfigurationElementCollection menuCollection)
        {
            // Recursive walk. Each configuration element becomes a MenuDefinitionData child of
            // menuList with a translated label and an optional icon. Elements that are
            // MenuDefinition recurse with the new node as parent. For example, a menu "A" holding
            // items "x" and "y" gives menuList.Children = [A] and A.Children = [x, y].
            foreach (IConfigurationElement item in menuCollection)
            {
                MenuItemDefinition menuDefinition = (MenuItemDefinition)item;
                MenuDefinitionData menuItem = new MenuDefinitionData();
                menuItem.Name = menuDefinition.Name;
                menuItem.Label = _ResourceProvider.GetString(menuDefinition.Label);
                menuItem.Children = new List<MenuDefinitionData>();

                // A missing icon path skips loading; a path whose image cannot be loaded only
                // logs, and the item is still added without an image.
                if (menuDefinition.SmallIconPath != null)
                {
                    ImageSource imgSource = GetImageSource(menuDefinition.SmallIconPath);
                    if(imgSource != null)
                    {
                        menuItem.ImageSource = imgSource;
                    }
                    else
                    {
                        _Log.Error("DeviceViewModel::AddSubElements: Failed to load Method small icon path. Image source is Null", LogType.Source);
                    }
                }

                // Any type other than "Menu" marks the node as a menu item and copies its launcher
                // and first-in-group flags; "Menu" nodes keep the defaults.
                if (menuDefinition != null)
                    if (menuDefinition.TypeOf != "Menu")
                    {
                        menuItem.IsLauncher = menuDefinition.IsLauncher;
                        menuItem.IsFirstInGroup = menuDefinition.IsFirstInGroup;
                        menuItem.IsMenuItem = true;
                    }

                menuList.Children.Add(menuItem);

                if (menuDefinition is MenuDefinition)
                {
                    AddSubElements(menuItem, menuDefinition.Children);
                }
            }
            return menuList;
        }

        /// <summary>
        /// The order matters: the buttons are updated first, then the active widget's index is
        /// computed, and then that index is applied as the selected tab.
        /// </summary>
        private void OnSelectionChanged(object sender,System.Windows.Controls.SelectionChangedEventArgs e)
        {
             SetActionAreaStatus();
             SetTabItemIndex();
             SetFocusedTabItem(_TabSelectedIndex);
        }
        private void OnWidgetHotStateChanged()
        {
            SetActionAreaStatus();
        }
         /// <summary>
        /// Called when changing the languages.
        /// </summary>
        /// <param name="culture">The selected language.</param>
        void OnLanguageChanged(string culture)
        {
            ApplyLabels();
        }

        /// <summary>
        /// To apply the labels like ok,apply and cancel based on the selected
        /// culture.
        /// </summary>
        void ApplyLabels()
        {
            // Resource keys are resolved through the device's provider at call time, so the
            // captions follow the current culture.
            ApplyBtnContent = _Device.ResourceProvider.GetString("res_Apply");
            ApplyAllBtnContent = _Device.ResourceProvider.GetString("res_ApplyAll");
            CancelBtnContent = _Device.ResourceProvider.GetString("res_Close");
        }

        /// <summary>
        /// Used to clear all the hot items present in the active widget.
        /// </summary>
        public void ClearHotItems()
        {
            // Asks every widget of the selected launcher to drop its hot items; null entries are
            // skipped.
            if (_SelectedLauncher == null)
            {
                _Log.Error("DeviceViewModel :: LaunchMethodWidget : ViewModel Or ViewModel.SelectedLauncher is Null", LogType.Source);
                return;
            }
            UIWidgetCollection widgets = (_SelectedLauncher as IWidget).Widgets;
            if (widgets != null)
            {
                foreach (IWidget item in widgets)
                {
                    if (item != null)
                    {
                        item.ClearHotItems();
                    }
                }
            }
        }

        /// <summary>
        /// Both flags are reset first, so an observer device, or the absence of a launcher, leaves
        /// Apply and Apply All disabled.
        /// </summary>
        public void SetActionAreaStatus()
        {
            ApplyAllEnable = false;
            ApplyEnable = false;
            
            if (_Device != null)
            {
                if (_Device.IsObserver)
                    return;
            }

            if (_SelectedLauncher == null)
                return;

            // Apply follows the dirty state of the selected tab only, and only when its content is
            // an IWidget with a non-empty WidgetName.
            TabItem activeTabItem = (_SelectedLauncher as TabControl).SelectedItem as TabItem;
            if (activeTabItem != null)
            {
                IWidget widget = activeTabItem.Content as IWidget;
                if (widget != null && !string.IsNullOrEmpty(widget.WidgetName))
                    ApplyEnable = widget.IsDirty;
            }
            // Apply All needs more than one tab and turns on at the first dirty tab. For example,
            // with three tabs where only the second is dirty, it becomes true; with a single dirty
            // tab it stays false.
            if ((_SelectedLauncher as TabControl).Items.Count > 1)
            {
                foreach (TabItem tabItem in (_SelectedLauncher as TabControl).Items)
                {
                    if (tabItem != null)
                    {
                        IWidget widget = tabItem.Content as IWidget;
                        if (widget != null && widget.IsDirty)
                        {
                            ApplyAllEnable = widget.IsDirty;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing unless the launcher has at least two widgets and an active one. The active
        /// widget must appear in Widgets, because First throws otherwise.
        /// </summary>
        public void SetTabItemIndex()
        {
            if (_SelectedLauncher == null)
                return;
            TabControlWidget tabControlWidget = _SelectedLauncher as TabControlWidget;
            if ((tabControlWidget == null || tabControlWidget.Widgets == null ) || (tabControlWidget.Widgets.Count <= 1))
                return;
            IWidget widget = (_SelectedLauncher as TabControlWidget).ActiveWidget;
            if (widget == null)
                return;
            // Pairs each widget with its position and takes the position of the active one; for
            // Widgets [w0, w1, w2] with w2 active, the index is 2.
            _TabSelectedIndex = (tabControlWidget.Widgets.Select((item, index) => new { Item = item, Index = index }).First(i => i.Item == widget)).Index;
        }

        /// <summary>
        /// Sets the focused tab item.
        /// </summary>
        /// <param name="tabSelectedIndex">Index of the tab selected.</param>
        public void SetFocusedTabItem(int tabSelectedIndex)
        {
            // Applies the index only when the control has more than one tab; with a single tab
            // there is nothing to move.
            if (_SelectedLauncher == null)
                return;
            TabControl tabControlWidget = _SelectedLauncher as TabControl;
            if ((tabControlWidget == null || tabControlWidget.Items == null) || (tabControlWidget.Items.Count <= 1))
                return;
            tabControlWidget.SelectedIndex = tabSelectedIndex;
        }

        /// <summary>
        /// Closes the top popup overlay: it disposes it, pops one stack entry, and either
        /// re-enables the device view when the stack is empty or makes the next popup overlay on
        /// the stack, if any, current, and a method overlay on top of the stack the shown one.
        /// </summary>
        private void OnOverlayClosed(object sender)
        {
            // Disposes the overlay that is currently selected rather than the sender, then pops
            // the top entry of the stack.
            if (SelectedOverlay != null)
                (SelectedOverlay as Overlay).Dispose();

            if (_WidgetStack != null && _WidgetStack.Count > 0)
                _WidgetStack.Pop();
            if (_WidgetStack.Count == 0)
            {
                SelectedOverlay = null;
                DeviceViewEnabled = true;
            }
            else
            {
                // Because enumeration runs top to bottom, this picks the nearest remaining popup.
                // For a stack (top first) [B, M, A], closing B pops it, selects A as the overlay
                // and, since M is now on top, makes M the shown method overlay.
                SelectedOverlay = _WidgetStack.OfType<Overlay>().FirstOrDefault();
                if (_WidgetStack.Peek() is MethodOverlay)
                    SelectedMethodOverlay = _WidgetStack.Peek();
            }

            // Control goes back to a widget controller: the active widget of the remaining popup
            // if there is one, otherwise the main launcher's active widget.
            if (SelectedLauncher == null)
                return;
            if (SelectedOverlay != null && SelectedOverlay is Overlay &&
                (SelectedOverlay as Overlay).SelectedLauncher != null && (SelectedOverlay as Overlay).SelectedLauncher.ActiveWidget != null &&
                (SelectedOverlay as Overlay).SelectedLauncher.ActiveWidget.Controller != null)
            {
                (SelectedOverlay as Overlay).SelectedLauncher.ActiveWidget.Controller.Activate();
            }
            else if (SelectedLauncher is TabControlWidget && (SelectedLauncher as TabControlWidget).ActiveWidget != null &&
                (SelectedLauncher as TabControlWidget).ActiveWidget.Controller != null)
            {
                (SelectedLauncher as TabControlWidget).ActiveWidget.Controller.Activate();
            }
        }

        /// <summary>
        /// Closes the top method overlay. A remaining Overlay on the stack counts as "no method
        /// overlay", so the method overlay is cleared in that case, and the device view stays
        /// disabled while the Overlay is open.
        /// </summary>
        private void OnCloseMethodOverlayClicked(object sender)
        {
            // Disposes the selected method overlay and pops the top of the stack.
            if (SelectedMethodOverlay != null)
                (SelectedMethodOverlay as MethodOverlay).Dispose();

            if (_WidgetStack != null && _WidgetStack.Count > 0)
                _WidgetStack.Pop();

            if (_WidgetStack.Count == 0 || _WidgetStack.Peek() is Overlay)
            {
                SelectedMethodOverlay = null;
                // The main view is re-enabled only when nothing remains on the stack; a remaining
                // popup keeps it disabled.
                DeviceViewEnabled = _WidgetStack.Count == 0;
            }
            else            
                SelectedMethodOverlay = _WidgetStack.Peek();

            //In Case of nested methods, it keeps the popup overlay alive and clears the method overlay.
            if(SelectedOverlay == null)
            {
                // With no popup selected, the main view is enabled even if another method overlay
                // is still on the stack.
                DeviceViewEnabled = true;
            }
            // Always restored here, so the popup beneath becomes usable again after any method
            // overlay closes.
            OverlayEnable = true;
            if (SelectedLauncher == null)
                return;

            if (SelectedOverlay != null && SelectedOverlay is Overlay &&
                (SelectedOverlay as Overlay).SelectedLauncher != null && (SelectedOverlay as Overlay).SelectedLauncher.ActiveWidget != null &&
                (SelectedOverlay as Overlay).SelectedLauncher.ActiveWidget.Controller != null)
            {
                (SelectedOverlay as Overlay).SelectedLauncher.ActiveWidget.Controller.Activate();
            }
            else if (SelectedLauncher is TabControlWidget && (SelectedLauncher as TabControlWidget).ActiveWidget != null &&
                (SelectedLauncher as TabControlWidget).ActiveWidget.Controller != null)
            {
                (SelectedLauncher as TabControlWidget).ActiveWidget.Controller.Activate();
            }
        }

        /// <summary>
        /// Writes all widget items.
        /// </summary>
        public void WriteAllWidgetItems()
        {
            // Returns early, with an info log, when there is no launcher or it has no widgets.
            if (_SelectedLauncher == null || (SelectedLauncher as TabControlWidget).Widgets == null)
            {
                _Log.Info("DeviceView :: WriteAllWidgetItems : View Model object is null.", LogType.Source);
                return;
            }

            List<IWidget> widgets = (_SelectedLauncher as TabControlWidget).Widgets;
            StringBuilder invalidWidgetItems = null;
            // Invalid entries are reported first, and the loop below still writes every dirty
            // widget afterwards.
            if (IsInvalidHotItemsExist(widgets, out invalidWidgetItems))
            {
                ShowInvalidItems(invalidWidgetItems.ToString());
            }
            foreach (IWidget widget in widgets)
            {
                if (widget != null && widget.IsDirty)
                {
                    WriteWidget(widget);
                }
            }
        }

        /// <summary>
        /// Writes the active widget items.
        /// </summary>
        public void WriteActiveWidgetItems()
        {
            if (_SelectedLauncher == null)
            {
                _Log.Error("DeviceView :: WriteActiveWidgetItems : ViewModel Or ViewModel.SelectedLauncher is Null.", LogType.Source);
                return;
            }
            // Wraps the active widget in a one-item list so the same invalid-item check can be
            // reused; the write runs only when that widget is not null.
            List<IWidget> activeWidgets = new List<IWidget>();
            IWidget widget = (_SelectedLauncher as TabControlWidget).ActiveWidget;
            activeWidgets.Add(widget);

            if (widget != null)
            {
                StringBuilder invalidWidgetItems = null;
                if (IsInvalidHotItemsExist(activeWidgets, out invalidWidgetItems))
                {
                    ShowInvalidItems(invalidWidgetItems.ToString());
                }

                WriteWidget(widget);
            }
        }

        private void ShowInvalidItems(string invalidItems)
        {
            // Without a device resource provider the method returns before showing anything.
            string msgText = "res_CharacterDoesNotMatchInputMask";
            if ((_Device != null) && (_Device.ResourceProvider != null))
               msgText = _Device.ResourceProvider.GetString("res_CharacterDoesNotMatchInputMask");
            if ((_Device == null) || (_Device.ResourceProvider == null))
            {
                return;
            }

            string commonTitle = _Device.ResourceProvider.GetString("res_ApplicationTitle");
            // The message is the translated mask-mismatch text, a blank line, and then one line
            // per invalid item as built by IsInvalidHotItemsExist.
            _Device.ShowMessageBox(string.Format("{0} \n\n {1}", msgText, invalidItems), commonTitle,
                MessageButtons.OK, MessageType.Error, MessageBoxResult.OK);
            // Recomputes the button state once the message box call returns.
            SetActionAreaStatus();
        }

        /// <summary>
        /// Writes the widget.
        /// </summary>
        /// <param name="widget">The widget.</param>
        void WriteWidget(IWidget widget)
        {
            // Only dirty Widget instances that have a controller are written; other IWidget
            // implementations and clean widgets are skipped.
            Widget dtmWidget = widget as Widget;
            if (dtmWidget != null && dtmWidget.IsDirty)
            {
                if (dtmWidget.Controller != null)
                {
                    if (dtmWidget == null || dtmWidget.Controller == null)
                    {
                        _Log.Error("DeviceView::WriteWidget: dtmWidget Or dtmWidget.Controller is Null.", LogType.Source);
                        return;
                    }
                    // Writes the hot items at normal priority and handles the response in a
                    // callback. The callback returns early if the view model was disposed in the
                    // meantime or the response is null.
                    dtmWidget.Controller.WriteHotItemsAsync(Priorities.Normal, writeResponse =>
                    {
                        if (_IsDisposed)
                            return;
                        if (writeResponse == null)
                            return;
                        
                        if (dtmWidget.Controller != null)
                        {
                            dtmWidget.Controller.ClearHotItems(writeResponse);
                            // Items named in the response lose their invalid flag. For example, a
                            // response naming P1 and P2 resets the invalid flag on P1 but leaves
                            // an invalid P3 flagged.
                            List<string> writtenItemNames = writeResponse.Select(result => result.Name).ToList();
                            if (dtmWidget.Controller.BindableItemCollection != null && writtenItemNames != null)
                            {
                                foreach (IDataItem item in dtmWidget.Controller.BindableItemCollection)
                                {
                                    if((item != null) && (item.IsInvalidData) && (writtenItemNames.Contains(item.Name)))
                                    {
                                        item.IsInvalidData = false;
                                    }
                                }
                            }
                        }

                        //to handle only error warning scenario
                        if (!dtmWidget.Controller.HandleErrorWarningMessages(writeResponse))
                        {
                            (SelectedLauncher as TabControlWidget).ClearTabItemHotStyle(widget);
                            // Reached when HandleErrorWarningMessages returns false, after the
                            // tab's hot styling for this widget has been cleared.
                            SetActionAreaStatus();
                            return;
                        }
                        SetActionAreaStatus();

                    });

                }                
            }
        }

        /// <summary>
        /// errorMsg is always a new StringBuilder, and it stays empty when the result is false.
        /// Each non-null entry must be a Widget, because the foreach casts every element.
        /// </summary>
        bool IsInvalidHotItemsExist(List<IWidget> widgets, out StringBuilder errorMsg)
        {
            bool isInvalidHotItemsExist = false;
            errorMsg = new StringBuilder();
            if (widgets == null)
                return isInvalidHotItemsExist;
            foreach (Widget widget in widgets)
            {
                if (widget != null && widget.Controller != null && widget.Controller.BindableItemCollection != null)
                {
                    // Takes a snapshot of the DataItems flagged invalid before iterating over
                    // them.
                    foreach (DataItem invalidItem in widget.Controller.BindableItemCollection.Where(D => (D is DataItem && (D as DataItem).IsInvalidData)).ToList())
                    {
                        if (invalidItem != null)
                        {
                            string itemHeader = "res_Parameter";
                            // The item's definition label is preferred over its raw name, and both
                            // that text and the header then go through the resource provider when
                            // one exists.
                            string invalidItemName = invalidItem.Definition == null ? invalidItem.Name : invalidItem.Definition.Label;
                            if (_Device != null && _Device.ResourceProvider != null)
                            {
                                itemHeader = _Device.ResourceProvider.GetString(itemHeader);
                                invalidItemName = _Device.ResourceProvider.GetString(invalidItemName);
                            }
                            // One line per invalid item, header and name separated by a colon; two
                            // invalid items give two lines.
                            errorMsg.Append(string.Format("{0} : {1} \n", itemHeader, invalidItemName));
                            if (!isInvalidHotItemsExist)
                                isInvalidHotItemsExist = true;
                        }
                    }
                }
            }

            return isInvalidHotItemsExist;
        }

        /// <summary>
        /// Performs the disposing of all resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Set before anything else, even when disposing is false, so pending write callbacks
            // stop at their first check.
            _IsDisposed = true;
            if (disposing)
            {

                if (_Device != null && _Device.FrameUi != null)
                {
                    _Device.FrameUi.ShowPopup -= ShowOverlay;
                    _Device.FrameUi.ShowMethod -= ShowMethodOverlay;
                }
                if (_Device != null && _Device.ResourceProvider != null)
                {
                    _Device.ResourceProvider.LanguageChanged -= OnLanguageChanged;
                }
                if (_Overlay != null)
                {
                    _Overlay.CloseOverlayClicked -= OnOverlayClosed;
                    _Overlay = null;
                }
                if (_MethodOverlay != null)
                {
                    _MethodOverlay.CloseMethodOverlayClicked -= OnCloseMethodOverlayClicked;
                    _MethodOverlay = null;
                }
                // Removes the handlers only from the currently selected launcher; the cached
                // widgets are released when the map is disposed below.
                if (SelectedLauncher != null)
                {
                    (SelectedLauncher as TabControlWidget).SelectionChanged -= OnSelectionChanged;
                    (SelectedLauncher as TabControlWidget).WidgetHotStateChanged -= OnWidgetHotStateChanged;
                }
                if (_SelectedMenu != null)
                {
                    _SelectedMenu.Dispose();
                    _SelectedMenu = null;
                }
                if (_WidgetStack != null)
                {
                    // Every entry still on the stack is disposed, so anything pushed onto it must
                    // implement IDisposable.
                    foreach (IDisposable overlay in _WidgetStack)
                        overlay.Dispose();
                    _WidgetStack.Clear();
                    _WidgetStack = null;
                }
                if (_MenuList != null)
                {
                    _MenuList.Dispose();
                    _MenuList = null;
                }

                if (_WidgetSetLauncherMap != null)
                {
                    _WidgetSetLauncherMap.Dispose();
                    _WidgetSetLauncherMap = null;
                }

                // The header launcher created by LoadHeaderSection is disposed, and the bound
                // property is cleared, which raises a change notification.
                IWidgetLauncher header = HeaderContent as IWidgetLauncher;
                if (header != null)
                {
                    header.Dispose();
                    header = null;
                    HeaderContent = null;
                }
                // References are dropped last, after everything above that needs _Device has run.
                _Device = null;
                _Log = null;
                _Package = null;
                _ResourceProvider = null;
            }
            base.Dispose(disposing);
        }
    }
}
