using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace DeviceSDD58Series.Controls
{
    /// <summary>
    /// The tab control widgets built so far, keyed by their Name (the menu name). Disposing it
    /// disposes them.
    /// </summary>
    public class TabControlWidgetCollection : KeyedCollection<string, TabControlWidget>, IDisposable
    {
        protected override string GetKeyForItem(TabControlWidget item)
        {
            return item.Name;
        }

        public void Dispose()
        {
            foreach (TabControlWidget widget in this.ToList())
            {
                widget.Dispose();
            }
            Clear();
        }
    }
}
