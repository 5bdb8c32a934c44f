/*
 * Holds a method page, the UI element that shows it and the page's definition objects so they can
 * be released as one unit. Disposing it disposes the page and, if the view implements IControl,
 * the view too, then clears the page and layout definition references.
 */
using System;
using System.Windows;
using uDPI.UI;

namespace DeviceSDD58Series.Controls
{
    public class PageNode : IDisposable
    {
        private IMethodPage _Page;
        private UIElement  _View;

        public IMethodPage Page
        {
            get { return _Page; }
            set
            {
                _Page = value;
            }
        } //eo Page

        /// <summary>
        /// View/Graphic Definition of the Page/Control
        /// </summary>
        public UIElement View
        {
            get { return _View; }
            set
            {
                _View = value;
                if (_View != null)
                {
                    // Each assigned view is made non-focusable; assigning null simply clears the
                    // field.
                    _View.Focusable = false;
                }
            }
        } //eo View

        public MethodPageDefinition PageDefinition { get; set; }
        public MethodPageLayoutDefinition PageLayoutDefinition { get; set; }

        #region IDisposable Members
        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Dispose of all of the contained Items
        /// </summary>
        /// <param name="disposing"></param>
        void Dispose(bool disposing)
        {
            if(disposing)
            {
                // The page is disposed once and then set to null, so a second Dispose call skips
                // it.
                if(_Page!=null)
                {
                    _Page.Dispose();
                    _Page = null;
                }
                if (_View != null)
                {
                    // Only views that implement IControl are disposed; other UI elements are left
                    // as they are.
                    IControl viewControl = _View as IControl;
                    if (viewControl != null)
                    {
                        viewControl.Dispose();
                        viewControl = null;
                    }
                }
                PageLayoutDefinition = null;
            }
        }
        #endregion
    } //eo class PageNode
}
