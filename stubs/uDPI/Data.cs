// Stand-in for the maker's framework: uDPI.Data and uDPI.Data.Commands (data items, enumerations, reading and writing a set of data items).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using uDPI.Common;
using uDPI.DataTypes;
using uDPI.Log;

namespace uDPI.Data
{
    /// <summary>A value of the device bound to the UI; the product's DataItem implements it.</summary>
    public interface IDataItem
    {
        string Name { get; }
        object Value { get; set; }
        object DeviceValue { get; set; }
        bool IsHot { get; set; }
        bool IsInvalidData { get; set; }
        ReadSpecifier GetItemToRead();
        void SetDeviceValue(ReadResult readResult);
        WriteSpecifier GetWritableValue();
    }

    public delegate void DataItemValueChangedEventDelegate(object sender, DataItemEventArgs e);

    public class DataItemEventArgs : EventArgs
    {
        public delegate void DataItemReadEventDelegate(object sender, DataItemEventArgs e);
        public delegate void DataItemHiddenEventDelegate(object sender, DataItemEventArgs e);
        public delegate void DataItemVisibleEventDelegate(object sender, DataItemEventArgs e);
        public delegate void DataItemEnabledEventDelegate(object sender, DataItemEventArgs e);
        public delegate void DataItemDisabledEventDelegate(object sender, DataItemEventArgs e);

        public DataItemEventArgs(IDataItem dataItem) { DataItem = dataItem; }
        public IDataItem DataItem { get; }
    }

    /// <summary>One choice of an enumeration: its name, value and shown text.</summary>
    public class EnumItem : INotifyPropertyChanged, IDisposable
    {
        private bool _Visible = true;

        public EnumItem(string name, object value, ILogger logger) : this(name, value, Convert.ToString(value, CultureInfo.InvariantCulture), logger) { }

        public EnumItem(string name, object value, string text, ILogger logger)
        {
            Name = name;
            Value = value;
            Text = text;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name { get; }
        public object Value { get; }
        public string Text { get; }
        public EnumItemDefinition EnumItemDefinition { get; set; }

        public bool Visible
        {
            get { return _Visible; }
            set
            {
                _Visible = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Visible"));
            }
        }

        public override string ToString() { return Text; }

        public void Dispose()
        {
            PropertyChanged = null;
            EnumItemDefinition = null;
        }
    }

    /// <summary>The choices of an enumerated data item, in shown order.</summary>
    public class Enumeration : ObservableCollection<EnumItem>, IDisposable
    {
        public EnumItem GetEnumItem(string name) { return this.FirstOrDefault(i => i.Name == name); }
        public void Dispose() { Clear(); }
    }

    /// <summary>Data items by name; disposing it disposes them.</summary>
    public class DataItemCollection : List<IDataItem>, IDisposable
    {
        public bool Contains(string name) { return this[name] != null; }
        public IDataItem this[string name] { get { return this.FirstOrDefault(i => i != null && i.Name == name); } }

        public void Dispose()
        {
            foreach (var item in this.OfType<IDisposable>()) item.Dispose();
            Clear();
        }
    }
}

namespace uDPI.Data.Commands
{
    /// <summary>The reads and writes of a set of data items.</summary>
    public static class DataItemCommands
    {
        public static DpiList<ReadSpecifier> GetItemsToRead(IEnumerable<IDataItem> items)
        {
            return new DpiList<ReadSpecifier>(items.Where(i => i != null).Select(i => i.GetItemToRead()).Where(r => r != null));
        }

        /// <summary>Hands each item its value read with good status.</summary>
        public static void SetDeviceValues(IEnumerable<IDataItem> items, DpiList<ReadResult> results)
        {
            foreach (var item in items.Where(i => i != null).ToList()) {
                var result = results.Find(r => r.Name == item.Name);
                if (result != null && !result.IsStatusBad()) item.SetDeviceValue(result);
            }
        }

        public static DpiList<WriteSpecifier> GetHotItems(IEnumerable<IDataItem> items)
        {
            return new DpiList<WriteSpecifier>(items.Where(i => i != null && i.IsHot).Select(i => i.GetWritableValue()).Where(w => w != null));
        }

        /// <summary>Drops the user's changes: every hot item takes its device value again.</summary>
        public static void DiscardHotItems(IEnumerable<IDataItem> items)
        {
            foreach (var item in items.Where(i => i != null && i.IsHot).ToList()) {
                item.Value = item.DeviceValue;
                item.IsHot = false;
            }
        }

        /// <summary>An item written with good status takes the written value as its device value and is no longer hot.</summary>
        public static void ClearHotItems(IEnumerable<IDataItem> items, DpiList<WriteResult> results)
        {
            foreach (var item in items.Where(i => i != null && i.IsHot).ToList()) {
                var result = results.Find(r => r.Name == item.Name);
                if (result == null || result.IsStatusBad()) continue;
                item.DeviceValue = item.Value;
                item.IsHot = false;
            }
        }
    }
}
