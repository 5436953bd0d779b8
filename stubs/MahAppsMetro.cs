// Stand-in for MahApps.Metro (no registry here serves it): only the members EPsetting calls.
// MetroWindow is a plain Window; ToggleSwitch is a check box whose IsOn raises Toggled on every
// change, also when code sets it; TimePicker is a text box that shows and reads HH:mm.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace MahApps.Metro.Controls
{
    public class MetroWindow : Window
    {
    }

    public class ToggleSwitch : CheckBox
    {
        public event RoutedEventHandler Toggled;

        public bool IsOn
        {
            get { return IsChecked == true; }
            set { IsChecked = value; }
        }

        protected override void OnChecked(RoutedEventArgs e)
        {
            base.OnChecked(e);
            Toggled?.Invoke(this, new RoutedEventArgs());
        }

        protected override void OnUnchecked(RoutedEventArgs e)
        {
            base.OnUnchecked(e);
            Toggled?.Invoke(this, new RoutedEventArgs());
        }
    }

    public class TimePicker : TextBox
    {
        public DateTime? SelectedDateTime
        {
            get
            {
                DateTime time;
                if (DateTime.TryParseExact(Text.Trim(), new[] { "HH:mm", "H:mm" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out time))
                {
                    return time;
                }
                return null;
            }
            set { Text = value.HasValue ? value.Value.ToString("HH:mm", CultureInfo.InvariantCulture) : ""; }
        }
    }
}
