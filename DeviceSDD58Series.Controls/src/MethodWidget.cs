/*
 * Runs a method as a row of pages with Back, Next, Finish and Cancel buttons docked below a
 * content host that shows one page at a time. The constructor builds the buttons with the
 * controller's resource provider, so the controller must be usable from the start. Launch then
 * builds one page per page definition, shows the first page and activates the controller. Finish
 * writes the hot items and Cancel runs the abort method; both then raise FinishMethodClicked with
 * the current page. _PageIndex is shared by navigation and by that event, and Dispose sets
 * Controller to null, which late write callbacks check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using uDPI.Common;
using uDPI.Configuration;
using uDPI.Data.Commands;
using uDPI.Log;
using uDPI.UI;

namespace DeviceSDD58Series.Controls
{
    /// <summary>
    /// Runs a method: its pages (one per MethodPageDefinition, each shown by a MethodPageLayout)
    /// one after the other with Back and Next. Finish writes the changed values and ends the
    /// method; Cancel runs the method's abort method on the mediator and ends it. The control
    /// factory creates it for a MethodWidgetDefinition.
    /// </summary>
    public class MethodWidget : UserControl, IWidget, IDisposable
    {
        /// <summary>
        /// Pages are kept in the order of the definition's children; _PageIndex indexes into this
        /// list.
        /// </summary>
        private readonly List<PageNode> _Pages = new List<PageNode>();
        private readonly ContentControl _PageHost = new ContentControl();
        private readonly Button _BackButton = new Button();
        private readonly Button _NextButton = new Button();
        private readonly Button _FinishButton = new Button();
        private readonly Button _CancelButton = new Button();
        private readonly UIWidgetCollection _Widgets = new UIWidgetCollection();
        private OverlayFinishMethodEventHandler _FinishMethodClicked;
        /// <summary>
        /// Stays -1 while no page is shown, and also when the method has no pages, because ShowPage
        /// ignores out-of-range indexes.
        /// </summary>
        private int _PageIndex = -1;
        private bool _EnableCloseWidget;

        public MethodWidget(IWidgetController controller)
        {
            // Must be set before the AddButton calls below, which read Controller.Device for the
            // button labels.
            Controller = controller;

            StackPanel buttons = new StackPanel();
            buttons.Orientation = Orientation.Horizontal;
            buttons.HorizontalAlignment = HorizontalAlignment.Right;
            // Back and Next pass the current index minus or plus one and rely on ShowPage to
            // ignore the result when it is out of range, for example index 3 after the last of 3
            // pages.
            AddButton(buttons, _BackButton, "res_Back", (S, E) => ShowPage(_PageIndex - 1));
            AddButton(buttons, _NextButton, "res_Next", (S, E) => ShowPage(_PageIndex + 1));
            AddButton(buttons, _FinishButton, "res_Finish", (S, E) => Finish());
            AddButton(buttons, _CancelButton, "res_Cancel", (S, E) => Cancel());
            _CancelButton.Visibility = Visibility.Collapsed;

            // The buttons are docked at the bottom and added first, so the page host, added last,
            // fills the space that is left.
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(buttons, Dock.Bottom);
            panel.Children.Add(buttons);
            panel.Children.Add(_PageHost);
            Content = panel;
        }

        /// <summary>
        /// Raised when the method ends, by Finish or by Cancel.
        /// </summary>
        public event OverlayFinishMethodEventHandler FinishMethodClicked
        {
            add { _FinishMethodClicked += value; }
            remove { _FinishMethodClicked -= value; }
        }

        public IWidgetController Controller { get; private set; }
        public ILogger Logger { get; set; }
        public string WidgetName { get; set; }

        /// <summary>
        /// Shows the Cancel button, which ends the method without writing.
        /// </summary>
        public bool EnableCloseWidget
        {
            get { return _EnableCloseWidget; }
            set
            {
                _EnableCloseWidget = value;
                _CancelButton.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public OperationMode Mode
        {
            get { return Controller.Mode; }
        }

        public UIWidgetCollection Widgets
        {
            get { return _Widgets; }
        }

        public bool IsDirty
        {
            // Stays false after Dispose, because Controller is then null.
            get { return Controller != null && Controller.BindableItemCollection.Any(I => I.IsHot); }
        }

        public void ClearHotItems()
        {
            DataItemCommands.DiscardHotItems(Controller.BindableItemCollection);
        }

        public void SetEnableState(bool enabled)
        {
            IsEnabled = enabled;
        }

        /// <summary>
        /// Builds the pages of the method, shows the first one and activates the widget.
        /// </summary>
        public void Launch()
        {
            foreach (IConfigurationElement element in Controller.Definition.Children)
            {
                MethodPageDefinition pageDefinition = element as MethodPageDefinition;
                if (pageDefinition == null)
                    continue;
                PageNode node = new PageNode();
                node.PageDefinition = pageDefinition;
                node.PageLayoutDefinition = pageDefinition.Children.OfType<MethodPageLayoutDefinition>().FirstOrDefault();
                // Because of the cast with as, a control that is not a UIElement leaves View null,
                // and that page shows empty.
                node.View = Controller.Device.ControlFactory.CreateControl(Controller, node.PageLayoutDefinition) as UIElement;
                _Pages.Add(node);
            }
            // With no pages the error is logged, ShowPage(0) does nothing and the controller is
            // still activated.
            if (_Pages.Count == 0)
                Logger.Error(string.Format("MethodWidget::Launch: The method {0} has no pages.", WidgetName), LogType.FILE);
            ShowPage(0);
            Controller.Activate();
        }

        private void AddButton(StackPanel buttons, Button button, string label, RoutedEventHandler click)
        {
            button.Content = Controller.Device.ResourceProvider.GetString(label);
            button.Margin = new Thickness(4);
            button.Click += click;
            buttons.Children.Add(button);
        }

        private void ShowPage(int index)
        {
            // With 3 pages, index 1 enables Back and Next and disables Finish, and index 2 enables
            // Back and Finish and disables Next; a single page enables only Finish.
            if (index < 0 || index >= _Pages.Count)
                return;
            _PageIndex = index;
            _PageHost.Content = _Pages[index].View;
            _BackButton.IsEnabled = index > 0;
            _NextButton.IsEnabled = index < _Pages.Count - 1;
            _FinishButton.IsEnabled = index == _Pages.Count - 1;
        }

        /// <summary>
        /// Writes the changed values; the method ends when every value was written.
        /// </summary>
        private void Finish()
        {
            // With nothing hot there is nothing to write, so the method ends at once.
            if (!IsDirty)
            {
                OnFinishMethod();
                return;
            }
            Controller.WriteHotItemsAsync(Priorities.Normal, writeResponse =>
            {
                // A null response or a disposed widget (Controller null) ends the callback without
                // doing anything.
                if (writeResponse == null || Controller == null)
                    return;
                Controller.ClearHotItems(writeResponse);
                // The method ends only when HandleErrorWarningMessages returns false; otherwise
                // the widget stays open.
                if (!Controller.HandleErrorWarningMessages(writeResponse))
                    OnFinishMethod();
            });
        }

        /// <summary>
        /// Runs the abort method named by the definition on the widget's mediator, then ends the
        /// method.
        /// </summary>
        private void Cancel()
        {
            MethodWidgetDefinition definition = Controller.Definition as MethodWidgetDefinition;
            if (definition != null && !string.IsNullOrEmpty(definition.AbortMethod) && Controller.Mediator != null)
            {
                // The using block disposes the AbortMethod as soon as ExecuteAbortMethod returns.
                using (AbortMethod abort = new AbortMethod(Controller, Logger))
                {
                    abort.ExecuteAbortMethod(Controller.Mediator, definition.AbortMethod,
                        aborted => Logger.Info(string.Format("MethodWidget::Cancel: {0} aborted.", WidgetName)));
                }
            }
            // The method ends whether or not an abort method was named, whether a mediator
            // existed, and whether the abort callback has run.
            OnFinishMethod();
        }

        private void OnFinishMethod()
        {
            // Passes the shown page's Page, or null while _PageIndex is still -1.
            if (_FinishMethodClicked != null)
                _FinishMethodClicked(this, _PageIndex < 0 ? null : _Pages[_PageIndex].Page);
        }

        public void Dispose()
        {
            // The host lets go of the shown view before the page nodes are disposed.
            _PageHost.Content = null;
            foreach (PageNode node in _Pages)
            {
                node.Dispose();
            }
            _Pages.Clear();
            // The controller is disposed only if it implements IDisposable. It is then set to null
            // in every case, so a write callback that arrives after this returns early.
            IDisposable controller = Controller as IDisposable;
            if (controller != null)
                controller.Dispose();
            Controller = null;
            _FinishMethodClicked = null;
        }
    }
}
