/*
 * Shows a startup dialog in the tool's current language. If its checkbox is ticked when OK is
 * pressed, it records StartupStatus 0 in the INI file before closing.
 */
using System;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Controls;

namespace epSettingApp
{
    /// <summary>
    /// welcome.xaml の相互作用ロジック
    /// </summary>
    public partial class StartupDlg : Window
    {
        public StartupDlg()
        {
            InitializeComponent();

            // An out-of-range tool_language throws here, and the empty catch swallows it, leaving
            // the dialog with its default resources and no drag handler.
            string[] lang = new string[] { "en", "en", "ja", "de", "fr", "es" };
            try
            {
                SetLanguageDialog(lang[MainWindow.tool_language]);

                this.MouseLeftButtonDown += delegate { DragMove(); };
            }
            catch { }
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is nullable; an indeterminate state counts as unticked, and an unticked
            // box writes nothing.
            if (Startup_flag.IsChecked.GetValueOrDefault())
            {
                MainWindow.WriteValueString(@"SETTINGS", @"StartupStatus", @"0", MainWindow.inifile);
            }
            this.Close();
        }

        private void SetLanguageDialog(string cultureCode)
        {
            var rd = new ResourceDictionary();
            // For example, the code ja loads Resources/StringResource.ja.xaml, relative to the
            // application.
            rd.Source = new Uri(@"Resources/StringResource." + cultureCode + ".xaml", UriKind.Relative);
            this.Resources.MergedDictionaries.Add(rd);
        }
    }
}
