/*
 * Hosts a WPF element inside Windows Forms. On disposal it detaches this host's size-changed
 * handler from the hosted element before the base cleanup runs, so the child no longer holds a
 * reference back to the host.
 */
using System.Windows.Forms.Integration;

namespace DeviceSDD58Series.UI
{
    public class DTMUIElementHost : ElementHost
    {
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                System.Windows.FrameworkElement element = (this.Child as System.Windows.FrameworkElement);
                if (element != null)
                {

                    // The delegate is bound to this host and to the method with that name, and
                    // delegates compare by target and method, so it matches the handler that was
                    // attached earlier and the removal works.
                    System.Windows.SizeChangedEventHandler eventHandler = (System.Windows.SizeChangedEventHandler)System.Delegate.CreateDelegate(typeof(System.Windows.SizeChangedEventHandler), this, "childFrameworkElement_SizeChanged");
                    element.SizeChanged -= eventHandler;
                }
            }
            base.Dispose(disposing);
        }
    }
}
