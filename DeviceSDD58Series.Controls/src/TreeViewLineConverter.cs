/*
 * Converts a TreeViewItem to true when it is the last container in its owning ItemsControl, and to
 * false otherwise; ConvertBack always returns false.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace DeviceSDD58Series.Controls
{
    public class TreeViewLineConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var item = (TreeViewItem)value;
            var itemsControl = ItemsControl.ItemsControlFromItemContainer(item);
            // For example, the third of three children gives index 2, which equals 3 - 1, so the
            // result is true.
            return itemsControl.ItemContainerGenerator.IndexFromContainer(item) == itemsControl.Items.Count - 1;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return false;
        }
    }
}
