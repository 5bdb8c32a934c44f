using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media;

namespace DeviceSDD58Series.Controls
{
    /// <summary>
    /// One node of the navigation tree built from the menu definitions: its name (the widget set
    /// it launches), its localized label and icon, and its child nodes. It shows as its label.
    /// </summary>
    public class MenuDefinitionData : INotifyPropertyChanged, IDisposable
    {
        private bool _IsLauncher;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name { get; set; }
        public string Label { get; set; }
        public ImageSource ImageSource { get; set; }
        public List<MenuDefinitionData> Children { get; set; }
        public bool IsFirstInGroup { get; set; }
        public bool IsMenuItem { get; set; }

        /// <summary>
        /// Marks the node that launches its group's widgets.
        /// </summary>
        public bool IsLauncher
        {
            get { return _IsLauncher; }
            set
            {
                _IsLauncher = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("IsLauncher"));
            }
        }

        public MenuDefinitionData()
        {
            Children = new List<MenuDefinitionData>();
        }

        public override string ToString()
        {
            return Label;
        }

        public void Dispose()
        {
            if (Children != null)
            {
                Children.ForEach(C => C.Dispose());
                Children.Clear();
            }
            ImageSource = null;
            PropertyChanged = null;
        }
    }
}
