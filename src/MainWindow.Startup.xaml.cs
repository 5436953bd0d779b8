/*
 * Builds the main settings window at start and runs its side navigation. The constructor creates
 * the temp folders and seeds an INI file with defaults if none exists. It then reads the language,
 * encryption, startup-dialog and WiFi options, fills the interval and time-zone lists, loads
 * default slideshow settings and clears the status and settings views before picking the first
 * page. INI access goes through GetValueString and WriteValueString, thin wrappers over the
 * kernel32 profile functions, and the registry helpers write or delete single values. Navigation
 * has two layers: the BtnTreeItem handlers highlight one button and show a set of MenuItem panels,
 * while TreeView_ItemChanged reacts to tree selection by switching panels for treeItem1 and
 * treeItem7 and collapsing the expandable groups other than the one selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Effects;
using System.Runtime.InteropServices;
using System.IO;
using System.Diagnostics;
using System.Globalization;
using System.Xml.Serialization;
using Microsoft.Win32;
using Windows.Foundation.Metadata;
using MahApps.Metro.Controls;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using Ionic.Zip;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace epSettingApp
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : MahApps.Metro.Controls.MetroWindow
    {
        // -----------------------------------------------------------
        // ProgressBar, Status, Settings data
        // -----------------------------------------------------------
        ProgressDialog pdlg = new ProgressDialog();
        string added_app = "";
        List<BitmapSource> pdfPages = new List<BitmapSource>();

        EP_Status ep_status = new EP_Status();
        EP_Settings ep_set = new EP_Settings();
        EP_StatusSettings ep_sta_set = new EP_StatusSettings();
        EP_SSsettings ep_SSset = new EP_SSsettings();

        string Slideshow_folderid = "";
        string ConfigJson_fileid = "";

        string Operation_folderid = "";
        string SettingsInfo_fileid = "";
        PortableDevice device_upload;
        string EPsetting_path = "";
        string ESsetting_path = "";

        DispatcherTimer settingsTimer = new DispatcherTimer();
        DispatcherTimer resultTimer = new DispatcherTimer();
        DispatcherTimer passwordTimer = new DispatcherTimer();
        int timercount = 0;

        // Tree groups expanded or not, and the admin password state
        bool treeItem2_status = false;
        /// <summary>
        /// These flags must change together with the group's IsExpanded and its arrow image.
        /// TreeView_ItemChanged resets all three for every group it collapses, so the next click on
        /// that group's button reads the flag as closed and opens it again.
        /// </summary>
        bool treeItem8_status = false;
        bool treeItemApp_status = false;
        bool treeItemCustom_status = false;
        bool admin_status = false;

        // selected_device of DeviceSelect, DeviceSelect2 and DeviceSelect3
        public enum device_type
        {
            USB,
            epDevice,
            folder
        }

        // -----------------------------------------------------------
        // Initialaize
        // -----------------------------------------------------------
        public MainWindow()
        {
            // Every step below runs inside this try. An exception outside the inner try blocks
            // ends construction silently, so everything after the failing step is skipped, such as
            // the time-zone list or the language choice.
            try
            {
                // Create tmp directory
                if (!(Directory.Exists(tmpSlideshowDir)))
                {
                    // CreateDirectory also creates any missing parent folders of the path.
                    Directory.CreateDirectory(tmpSlideshowDir);
                }
                if (!(Directory.Exists(tmpOperationDir)))
                {
                    Directory.CreateDirectory(tmpOperationDir);
                }

                // The entry assembly's location gives the program folder for the INI file and the
                // file version shown in the window. The INI name already held in inifile is
                // appended to that folder with no separator added here. The field is then replaced
                // by the full path, which every later read and write uses.
                Assembly asmb = Assembly.GetEntryAssembly();

                // Ini file read
                inifile = System.IO.Path.GetDirectoryName(asmb.Location) + inifile;
                // WritePrivateProfileString creates the file on its first write, so these four
                // calls seed it with these defaults: language 0, which follows the system,
                // DefaultApp 0, encryption off and the startup dialog on. WiFi802_support and the
                // two Preview keys are not seeded, so they read back as empty strings until they
                // are set by other means.
                if (!(File.Exists(inifile)))
                {
                    WriteValueString("SETTINGS", "Language", "0", inifile);
                    WriteValueString("SETTINGS", "DefaultApp", "0", inifile);
                    WriteValueString("SETTINGS", "UseEncrypt", "0", inifile);
                    WriteValueString("SETTINGS", "StartupStatus", "1", inifile);
                }
                // A value that is not an integer, such as the empty one of a missing file, leaves
                // 0, the default: the tool follows the system language.
                int.TryParse(GetValueString("SETTINGS", "Language", inifile), out tool_language);

                // InitializeComponent builds the XAML controls, so every control access must come
                // after it. The INI reads above touch no control.
                InitializeComponent();

                try
                {
                    // Emptied here and set to the placeholder text at the end of the constructor.
                    EP_SSsetting_path.Text = "";

                    // 00 - 24
                    EP_SSsetting_intervalh.ItemsSource = Enumerable.Range(0, 25);

                    // 00 - 59
                    EP_SSsetting_interval.ItemsSource = Enumerable.Range(0, 60);

                    // FileVersion is read from the version resource of the executable file on
                    // disk.
                    AppVersion.Content = "Ver. " + FileVersionInfo.GetVersionInfo(asmb.Location).FileVersion;

                    // int.Parse throws on an empty or non-numeric value. For UseEncrypt or
                    // StartupStatus, that jumps to the catch of this inner try, which also skips
                    // the WiFi option and the -ss check. WiFi802_support has its own catch, so its
                    // absence, the normal case for a freshly seeded file, only leaves the extra
                    // security entry out.
                    if (File.Exists(inifile))
                    {
                        // EncryptKey
                        if (int.Parse(GetValueString("SETTINGS", "UseEncrypt", inifile)) == 1)
                        {
                            // The switch only shows the stored choice. BtnOK_Click encrypts the
                            // INI file whatever this value is.
                            APsetting_EncryptKey.IsOn = true;
                        }

                        // Startup status display
                        startup_status = int.Parse(GetValueString("SETTINGS", "StartupStatus", inifile));

                        // WiFi 802.1x support
                        try
                        {
                            // Only the value 1 adds WPA2-Enterprise, appended after the entries
                            // the security list already holds.
                            WiFi802_support = int.Parse(GetValueString("SETTINGS", "WiFi802_support", inifile));
                            if (WiFi802_support == 1)
                            {
                                EPsetting_WiFiSecurity.Items.Add("WPA2-Enterprise");
                            }
                        }
                        catch { };
                      }

                    // Index 0 of the command-line arguments is the program path, so [1] is the
                    // first real argument. Without any argument, the indexing throws and the catch
                    // below ignores it; as this is the last step of the block, nothing else is
                    // lost. With -ss first, those three tree entries are removed from view.
                    if (Environment.GetCommandLineArgs()[1] == "-ss")
                    {
                        treeItem1.Visibility = Visibility.Collapsed;
                        treeItem2.Visibility = Visibility.Collapsed;
                        treeItem8.Visibility = Visibility.Collapsed;
                    }
                }
                catch { };
                // Option icon click - DragMove()
                this.MouseLeftButtonDown += (s, e) => { DragMove(); };

                // Timezone
                try
                {
                    // BaseUtcOffset is the zone's standard offset and ignores daylight saving, so
                    // the text built here is the same in summer and winter.
                    TimeZoneInfo localZoneInfo = TimeZoneInfo.Local;
                    string now_offset = localZoneInfo.BaseUtcOffset.ToString();
                    // TimeSpan text has the form hh:mm:ss, with a leading minus for negative
                    // offsets, and cutting three characters drops the seconds. For example, +9
                    // hours gives 09:00:00, then 09:00, then "+09:00 " with a trailing space,
                    // while -5 hours gives -05:00:00, then "-05:00" with no space. Column 0 of the
                    // CSV is compared with this text exactly, so sign and spacing must match.
                    now_offset = now_offset.Remove(now_offset.Length - 3, 3);
                    if (!(now_offset.Contains("-")))
                    {
                        now_offset = "+" + now_offset + " ";
                    }

                    // tz_count equals the index of the item just added, because each CSV row adds
                    // exactly one entry. This holds only if the list starts empty.
                    int tz_count = 0;
                    bool id_matched = false;
                    // Each row needs at least four comma-separated columns, or the indexing
                    // throws into the fallback below.
                    using (StreamReader sr = new StreamReader(tmpRootDir + "Timezone.csv", System.Text.Encoding.UTF8))
                    {
                        while (sr.EndOfStream == false)
                        {
                            string[] row = sr.ReadLine().Split(',');
                            // The Asia/Tokyo row shows column 1, where every other row shows
                            // column 3. Column 3 is also the one compared with
                            // TimeZoneInfo.Local.Id below.
                            if (row[2] == "Asia/Tokyo")
                            {
                                EPsetting_Timezone.Items.Add("UTC " + row[0] + row[1] + " (" + row[2] + ")");
                            }
                            else
                            {
                                EPsetting_Timezone.Items.Add("UTC " + row[0] + row[3] + " (" + row[2] + ")");
                            }

                            // A row that matches the zone id wins. Among rows that match only
                            // the offset, the last one in the file wins, until a zone id matches.
                            if (localZoneInfo.Id == row[3])
                            {
                                EPsetting_Timezone.SelectedIndex = tz_count;
                                id_matched = true;
                            }
                            else
                            if (now_offset == row[0] && !id_matched)
                            {
                                EPsetting_Timezone.SelectedIndex = tz_count;
                            }
                            tz_count++;
                        }
                    }
                    // SelectedIndex stays -1 when no row matched by Id or offset, and the first
                    // entry is then chosen.
                    if (EPsetting_Timezone.SelectedIndex < 0)
                    {
                        EPsetting_Timezone.SelectedIndex = 0;
                    }
                }
                catch
                {
                    // Reached when Timezone.csv is missing or unreadable, or has a row with too
                    // few columns. Entries added before the failure remain and the fixed entry is
                    // appended after them. Index 0 therefore selects the first entry in the list,
                    // which is the fixed one only when no row was added before the failure.
                    EPsetting_Timezone.Items.Add("UTC+09:00 日本標準時 (Asia/Tokyo)");
                    EPsetting_Timezone.SelectedIndex = 0;
                }

                // StartupDlg
                ContentRendered += (s, e) =>
                {
                    // ContentRendered fires after the window first draws, so the modal dialog
                    // opens over a visible main window. ShowDialog blocks inside this handler
                    // until the dialog closes, and Owner keeps the dialog above the main window. A
                    // StartupStatus other than 1 skips it.
                    if(startup_status == 1)
                    { 
                        StartupDlg dialog = new StartupDlg();
                        dialog.Owner = this;
                        dialog.ShowDialog();
                    }
                };

                // Default SSsettings
                GetSSsettingData_fromFile(tmpRootDir + "\\config_default.json");
                EP_SSsetting_intervalh.IsEnabled = false;
                EP_SSsetting_interval.IsEnabled = false;

                // clear settings
                EPstatus_clear();
                EPsettings_clear();
                ESsettings_clear();

                // default view status
                BtnTreeItem7_pressed();

                // Language setting - tool start
                if (tool_language == 0)
                {
                    // A stored 0 means follow the system. Here the UI culture picks one of indices
                    // 1 to 5, and any culture not listed, including neutral names such as plain
                    // "en", falls back to 1, the same as en-US. For example, a de-DE system
                    // selects 3.
                    switch (CultureInfo.CurrentUICulture.Name)
                    {
                        case "en-US":
                            EPsetting_Language_tool.SelectedIndex = 1;
                            break;
                        case "ja-JP":
                            EPsetting_Language_tool.SelectedIndex = 2;
                            break;
                        case "de-DE":
                            EPsetting_Language_tool.SelectedIndex = 3;
                            break;
                        case "fr-FR":
                            EPsetting_Language_tool.SelectedIndex = 4;
                            break;
                        case "es-ES":
                            EPsetting_Language_tool.SelectedIndex = 5;
                            break;

                        default:
                            EPsetting_Language_tool.SelectedIndex = 1;
                            break;
                    }
                }
                else
                {
                    // Any other stored value is used directly as the list index, matching what
                    // BtnOK_Click saves.
                    EPsetting_Language_tool.SelectedIndex = tool_language;
                }

                // SS Preview
                try
                {
                    // Missing keys read as empty strings, so anything other than exactly "1"
                    // selects index 0. The null that GetValueString returns when the native call
                    // throws also compares unequal to "1" and gives index 0.
                    if (GetValueString("SETTINGS", "Preview_landport", inifile) == "1")
                    {
                        EP_SSsetting_landport.SelectedIndex = 1;
                    }
                    else
                    {
                        EP_SSsetting_landport.SelectedIndex = 0;
                    }

                    if (GetValueString("SETTINGS", "Preview_aspect", inifile) == "1")
                    {
                        EP_SSsetting_aspect.SelectedIndex = 1;
                    }
                    else
                    {
                        EP_SSsetting_aspect.SelectedIndex = 0;
                    }

                }
                catch { };

                // Set last, so whenever construction reaches this line, the slideshow path box
                // shows the placeholder, whatever the earlier steps wrote into it.
                EP_SSsetting_path.Text = (string)Resources["str_noSettingFileSlide"];
            }
            catch { }
        }
        // Window was closed, shutdown all windows.
        private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Application.Current.Shutdown();
        }
        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            // Save Language setting
            try
            {
                // Saves the selected index, which is 0 only if item 0 itself is chosen. After an
                // automatic pick, such as 3 on a de-DE system, the file holds 3, and later starts
                // keep that language even if the system language changes.
                WriteValueString("SETTINGS", "Language", EPsetting_Language_tool.SelectedIndex.ToString(), inifile);
            }
            catch { };

            // Ini file make secret
            try
            {
                // File.Encrypt applies NTFS EFS encryption tied to the current Windows account.
                // That account can still read and write the file at the next start, while other
                // accounts cannot. Where EFS is unavailable, the call throws, the catch ignores it
                // and the file stays as it is.
                File.Encrypt(inifile);
            }
            catch { };

            // Reached even when saving or encrypting failed.
            Application.Current.Shutdown();
        }
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            // Leaves without saving the language or encrypting the INI file.
            Application.Current.Shutdown();
        }

        // -----------------------------------------------------------
        // INI file Read
        // -----------------------------------------------------------
        [DllImport("kernel32.dll",
             CharSet = CharSet.Unicode)]
        private static extern
           uint GetPrivateProfileString(
              string lpAppName,
              string lpKeyName,
              string lpDefault,
              StringBuilder lpReturnedString,
              uint nSize,
              string lpFileName
              );

        /// <summary>
        /// The Unicode charset selects the wide-character API. A null value deletes the key and a
        /// null key deletes the whole section; callers in this file pass plain strings.
        /// </summary>
        [DllImport("kernel32.dll",
              CharSet = CharSet.Unicode)]
        private static extern
           uint WritePrivateProfileString(
              string lpAppName,
              string lpKeyName,
              string lpString,
              string lpFileName
           );

        /// <summary>
        /// Reads one INI value into a 1024-character buffer. The size passed includes the
        /// terminating null, so longer values come back cut to 1023 characters. A missing file,
        /// section or key yields the empty default, not null. The catch covers failures of the call
        /// itself and returns null, and callers that pass the result to int.Parse then throw.
        /// </summary>
        public static string GetValueString(string section,
                       string key,
                       string fileName)
        {
            StringBuilder sb = new StringBuilder(1024);
            try
            {
                GetPrivateProfileString(section, key, "",
                                        sb,
           Convert.ToUInt32(sb.Capacity),
                                        fileName);
            }
            catch (Exception)
            {
                return null;
            }
            return sb.ToString();
        }

        /// <summary>
        /// Returns false only when the native call throws. The API's own result is not read, so
        /// true means only that the call did not throw.
        /// </summary>
        public static bool WriteValueString(string section,
                                            string key,
                                            string value,
                                            string fileName)
        {
            try
            {
                WritePrivateProfileString(section, key, value, fileName);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        // -----------------------------------------------------------
        // Registry write
        // -----------------------------------------------------------
        public static void SetRegKey(string regSubKey, string appName, string appPath)
        {
            try { 
                // OpenSubKey with writable true returns null for a subkey that does not exist.
                // SetValue then throws and the catch drops the error, so nothing is created. A
                // string value is stored as REG_SZ.
                RegistryKey regkey = Registry.CurrentUser.OpenSubKey(regSubKey, true);
                regkey.SetValue(appName, appPath);

                regkey.Close();
            }
            catch{ }
        }

        public static void SetRegKeyLM(string regSubKey, string item, int value)
        {
            try
            {
                // Opening a key under HKEY_LOCAL_MACHINE for writing needs administrator rights.
                // Without them, the call throws and the catch hides it. An int value is stored as
                // REG_DWORD.
                RegistryKey regkey = Registry.LocalMachine.OpenSubKey(regSubKey, true);
                regkey.SetValue(item, value);

                regkey.Close();
            }
            catch { }
        }
        
        public static void DeleteRegKey(string regSubKey, string appName)
        {
            try { 
                RegistryKey regkey = Registry.CurrentUser.OpenSubKey(regSubKey, true);
                // With throwOnMissingValue false, an absent value is not an error. A missing
                // subkey still leaves regkey null and ends in the catch.
                regkey.DeleteValue(appName, false);

                regkey.Close();
            }
            catch{ }
        }


        // -----------------------------------------------------------
        // Exit
        // -----------------------------------------------------------
        private void OnExit(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The handler leaves e.Cancel untouched, so closing goes on after the message is
            // dismissed.
            MessageBox.Show("EP-setting CancelEventArgs", "Caution", MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        // -----------------------------------------------------------
        // TreeView Changed
        // -----------------------------------------------------------
        private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // NewValue is null when the selection is cleared or the selected object is not a
            // TreeViewItem. TreeView_ItemChanged reads Name without a check, so it needs a real
            // TreeViewItem.
            TreeViewItem selectedItem = e.NewValue as TreeViewItem;
            TreeView_ItemChanged(selectedItem);
        }

        private void TreeView_ItemChanged(TreeViewItem selectedItem)
        {
            string selectedItemName = selectedItem.Name;

            // Only treeItem1 and treeItem7 switch the MenuItem panels here. The group entries just
            // collapse the other groups, so after a group is selected, only it can remain
            // expanded; its own expansion and the visible panels are left to the button handlers.
            // Each collapse also resets the group's flag and shows the down arrow, keeping the
            // three in step. Names not listed, such as treeItem3, change nothing.
            switch (selectedItemName)
            {
                // tree#1
                case "treeItem1":
                    MenuItem1.Visibility = Visibility.Visible;
                    MenuItem2.Visibility = Visibility.Collapsed;
                    MenuItem3.Visibility = Visibility.Collapsed;
                    MenuItem4.Visibility = Visibility.Collapsed;
                    MenuItem5.Visibility = Visibility.Collapsed;
                    MenuItem6.Visibility = Visibility.Collapsed;
                    MenuItem7.Visibility = Visibility.Collapsed;
                    MenuItem8.Visibility = Visibility.Collapsed;
                    MenuItem9.Visibility = Visibility.Collapsed;
                    MenuItem10.Visibility = Visibility.Collapsed;
                    MenuItem11.Visibility = Visibility.Collapsed;
                    MenuItemApp1.Visibility = Visibility.Collapsed;
                    MenuItemApp2.Visibility = Visibility.Collapsed;
                    MenuItemColorTest.Visibility = Visibility.Collapsed;
                    // colorTestFlag is reset to 0 wherever the color test panel is hidden, here
                    // and in the button handlers.
                    colorTestFlag = 0;

                    treeItem2.IsExpanded = false;
                    treeItem2_status = false;
                    treeItem2_arrow.Source = new BitmapImage(new Uri(@"/Resources/down_white.png", UriKind.Relative));

                    treeItem8.IsExpanded = false;
                    treeItem8_status = false;
                    treeItem8_arrow.Source = new BitmapImage(new Uri(@"/Resources/down_white.png", UriKind.Relative));

                    treeItemApp.IsExpanded = false;
                    treeItemApp_status = false;
                    treeItemApp_arrow.Source = new BitmapImage(new Uri(@"/Resources/down_white.png", UriKind.Relative));

                    treeItemCustom.IsExpanded = false;
                    treeItemCustom_status = false;
                    treeItemCustom_arrow.Source = new BitmapImage(new Uri(@"/Resources/down_white.png", UriKind.Relative));
                    break;

                // tree#2
                case "treeItem2":
                    // A group's own state is not touched here. BtnTreeItem2_Click selects
                    // treeItem2 before it reads treeItem2_status, so changing that flag here would
                    // invert the toggle.
                    treeItem8.IsExpanded = false;
                    treeItem8_status = false;
                    treeItem8_arrow.Source = new BitmapImage(new Uri(@"/Resources/down_white.png", UriKind.Relative));

                    treeItemApp.IsExpanded = false;
                    treeItemApp_status = false;
                    treeItemApp_arrow.Source = new BitmapImage(new Uri(@"/Resources/down_white.png", UriKind.Relative));

                    treeItemCustom.IsExpanded = false;
                    treeItemCustom_status = false;
                    treeItemCustom_arrow.Source = new BitmapImage(new Uri(@"/Resources/down_white.png", UriKind.Relative));
                    break;


                // tree#7
                case "treeItem7":
                    MenuItem1.Visibility = Visibility.Collapsed;
                    MenuItem2.Visibility = Visibility.Collapsed;
                    MenuItem3.Visibility = Visibility.Collapsed;
                    MenuItem4.Visibility = Visibility.Collapsed;
                    MenuItem5.Visibility = Visibility.Collapsed;
                    MenuItem6.Visibility = Visibility.Collapsed;
                    MenuItem7.Visibility = Visibility.Visible;
                    MenuItem8.Visibility = Visibility.Collapsed;
                    MenuItem9.Visibility = Visibility.Collapsed;
                    MenuItem10.Visibility = Visibility.Collapsed;
                    MenuItem11.Visibility = Visibility.Collapsed;
                    MenuItemApp1.Visibility = Visibility.Collapsed;
                    MenuItemApp2.Visibility = Visibility.Collapsed;
                    MenuItemColorTest.Visibility = Visibility.Collapsed;
                    colorTestFlag = 0;

                    treeItem2.IsExpanded = false;
                    treeItem2_status = false;
                    treeItem2_arrow.Source = new BitmapImage(new Uri(@"/Resources/down_white.png", UriKind.Relative));

                    treeItem8.IsExpanded = false;
                    treeItem8_status = false;
                    treeItem8_arrow.Source = new BitmapImage(new Uri(@"/Resources/down_white.png", UriKind.Relative));

                    treeItemApp.IsExpanded = false;
                    treeItemApp_status = false;
                    treeItemApp_arrow.Source = new BitmapImage(new Uri(@"/Resources/down_white.png", UriKind.Relative));

                    treeItemCustom.IsExpanded = false;
                    treeItemCustom_status = false;
                    treeItemCustom_arrow.Source = new BitmapImage(new Uri(@"/Resources/down_white.png", UriKind.Relative));
                    break;


                // tree#8
                case "treeItem8":
                    treeItem2.IsExpanded = false;
                    treeItem2_status = false;
                    treeItem2_arrow.Source = new BitmapImage(new Uri(@"/Resources/down_white.png", UriKind.Relative));

                    treeItemApp.IsExpanded = false;
                    treeItemApp_status = false;
                    treeItemApp_arrow.Source = new BitmapImage(new Uri(@"/Resources/down_white.png", UriKind.Relative));

                    treeItemCustom.IsExpanded = false;
                    treeItemCustom_status = false;
                    treeItemCustom_arrow.Source = new BitmapImage(new Uri(@"/Resources/down_white.png", UriKind.Relative));
                    break;


                // tree#app
                case "treeItemApp":
                    treeItem2.IsExpanded = false;
                    treeItem2_status = false;
                    treeItem2_arrow.Source = new BitmapImage(new Uri(@"/Resources/down_white.png", UriKind.Relative));

                    treeItem8.IsExpanded = false;
                    treeItem8_status = false;
                    treeItem8_arrow.Source = new BitmapImage(new Uri(@"/Resources/down_white.png", UriKind.Relative));

                    treeItemCustom.IsExpanded = false;
                    treeItemCustom_status = false;
                    treeItemCustom_arrow.Source = new BitmapImage(new Uri(@"/Resources/down_white.png", UriKind.Relative));
                    break;


                // tree#wsapp
                case "treeItemCustom":
                    treeItem2.IsExpanded = false;
                    treeItem2_status = false;
                    treeItem2_arrow.Source = new BitmapImage(new Uri(@"/Resources/down_white.png", UriKind.Relative));

                    treeItem8.IsExpanded = false;
                    treeItem8_status = false;
                    treeItem8_arrow.Source = new BitmapImage(new Uri(@"/Resources/down_white.png", UriKind.Relative));

                    treeItemApp.IsExpanded = false;
                    treeItemApp_status = false;
                    treeItemApp_arrow.Source = new BitmapImage(new Uri(@"/Resources/down_white.png", UriKind.Relative));

                    break;

                // other
                default:
                    break;
            }
        }
        // -----------------------------------------------------------
        // Button changed
        // -----------------------------------------------------------
        private void BtnTreeItem1_Click(object sender, RoutedEventArgs e)
        {
            // Only selects and highlights; the panel switch for treeItem1 happens in
            // TreeView_ItemChanged. If treeItem1 is already selected, setting IsSelected again
            // raises no change event and the panels stay as they are. Every button handler here
            // hides BtnTreeItemCustom instead of giving it a background.
            treeItem1.IsSelected = true;
            BtnTreeItem1.Background = BtnTreeItem_selectedBackground;
            BtnTreeItem2.Background = BtnTreeItem_normalBackground;
            BtnTreeItem3.Background = BtnTreeItem_normalBackground;
            BtnTreeItem4.Background = BtnTreeItem_normalBackground;
            BtnTreeItem5.Background = BtnTreeItem_normalBackground;
            BtnTreeItem6.Background = BtnTreeItem_normalBackground;
            BtnTreeItem7.Background = BtnTreeItem_normalBackground;
            BtnTreeItem8.Background = BtnTreeItem_normalBackground;
            BtnTreeItem9.Background = BtnTreeItem_normalBackground;
            BtnTreeItem10.Background = BtnTreeItem_normalBackground;
            BtnTreeItem11.Background = BtnTreeItem_normalBackground;
            BtnTreeItemApp.Background = BtnTreeItem_normalBackground;
            BtnTreeItemApp1.Background = BtnTreeItem_normalBackground;
            BtnTreeItemApp2.Background = BtnTreeItem_normalBackground;
            BtnTreeItemCustom.Visibility = Visibility.Collapsed;
        }

        private void BtnTreeItem2_Click(object sender, RoutedEventArgs e)
        {
            // Selecting treeItem2 first makes TreeView_ItemChanged collapse the other groups
            // before the toggle below.
            treeItem2.IsSelected = true;
            BtnTreeItem1.Background = BtnTreeItem_normalBackground;
            BtnTreeItem2.Background = BtnTreeItem_selectedBackground;
            BtnTreeItem3.Background = BtnTreeItem_normalBackground;
            BtnTreeItem4.Background = BtnTreeItem_normalBackground;
            BtnTreeItem5.Background = BtnTreeItem_normalBackground;
            BtnTreeItem6.Background = BtnTreeItem_normalBackground;
            BtnTreeItem7.Background = BtnTreeItem_normalBackground;
            BtnTreeItem8.Background = BtnTreeItem_normalBackground;
            BtnTreeItem9.Background = BtnTreeItem_normalBackground;
            BtnTreeItem10.Background = BtnTreeItem_normalBackground;
            BtnTreeItem11.Background = BtnTreeItem_normalBackground;
            BtnTreeItemApp.Background = BtnTreeItem_normalBackground;
            BtnTreeItemApp1.Background = BtnTreeItem_normalBackground;
            BtnTreeItemApp2.Background = BtnTreeItem_normalBackground;
            BtnTreeItemCustom.Visibility = Visibility.Collapsed;

            // Opening the group also opens its first page through BtnTreeItem3_pressed, which
            // moves the selection and the highlight to treeItem3. Closing leaves the panels of the
            // last page shown.
            if (treeItem2_status == false)
            {
                treeItem2_status = true;
                treeItem2.IsExpanded = true;
                treeItem2_arrow.Source = new BitmapImage(new Uri(@"/Resources/up_white.png", UriKind.Relative));
                BtnTreeItem3_pressed();
            }
            else
            {
                treeItem2.IsSelected = true;
                treeItem2_status = false;
                treeItem2.IsExpanded = false;
                treeItem2_arrow.Source = new BitmapImage(new Uri(@"/Resources/down_white.png", UriKind.Relative));
            }

            // The placeholder is set only when the box is empty, so a path already shown is kept.
            if (EP_setting_path.Text.Length == 0)
            {
                EP_setting_path.Text = (string)Resources["str_noSettingFile"];
            }
        }

        private void BtnTreeItem3_Click(object sender, RoutedEventArgs e)
        {
            BtnTreeItem3_pressed();
        }
        /// <summary>
        /// Shared by the treeItem3 button and by BtnTreeItem2_Click when the group opens. MenuItem2
        /// is shown on each of pages 3 to 6, beside that page's own panel.
        /// </summary>
        private void BtnTreeItem3_pressed()
        {
            treeItem3.IsSelected = true;
            BtnTreeItem1.Background = BtnTreeItem_normalBackground;
            BtnTreeItem2.Background = BtnTreeItem_normalBackground;
            BtnTreeItem3.Background = BtnTreeItem_selectedBackground;
            BtnTreeItem4.Background = BtnTreeItem_normalBackground;
            BtnTreeItem5.Background = BtnTreeItem_normalBackground;
            BtnTreeItem6.Background = BtnTreeItem_normalBackground;
            BtnTreeItem7.Background = BtnTreeItem_normalBackground;
            BtnTreeItem8.Background = BtnTreeItem_normalBackground;
            BtnTreeItem9.Background = BtnTreeItem_normalBackground;
            BtnTreeItem10.Background = BtnTreeItem_normalBackground;
            BtnTreeItem11.Background = BtnTreeItem_normalBackground;
            BtnTreeItemApp.Background = BtnTreeItem_normalBackground;
            BtnTreeItemApp1.Background = BtnTreeItem_normalBackground;
            BtnTreeItemApp2.Background = BtnTreeItem_normalBackground;
            BtnTreeItemCustom.Visibility = Visibility.Collapsed;

            MenuItem1.Visibility = Visibility.Collapsed;
            MenuItem2.Visibility = Visibility.Visible;
            MenuItem3.Visibility = Visibility.Visible;
            MenuItem4.Visibility = Visibility.Collapsed;
            MenuItem5.Visibility = Visibility.Collapsed;
            MenuItem6.Visibility = Visibility.Collapsed;
            MenuItem7.Visibility = Visibility.Collapsed;
            MenuItem8.Visibility = Visibility.Collapsed;
            MenuItem9.Visibility = Visibility.Collapsed;
            MenuItem10.Visibility = Visibility.Collapsed;
            MenuItem11.Visibility = Visibility.Collapsed;
            MenuItemApp1.Visibility = Visibility.Collapsed;
            MenuItemApp2.Visibility = Visibility.Collapsed;
            MenuItemColorTest.Visibility = Visibility.Collapsed;
            colorTestFlag = 0;
        }

        private void BtnTreeItem4_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the treeItem3 path, this handler selects no tree item, so
            // TreeView_ItemChanged is not involved and the tree selection stays where it was.
            BtnTreeItem1.Background = BtnTreeItem_normalBackground;
            BtnTreeItem2.Background = BtnTreeItem_normalBackground;
            BtnTreeItem3.Background = BtnTreeItem_normalBackground;
            BtnTreeItem4.Background = BtnTreeItem_selectedBackground;
            BtnTreeItem5.Background = BtnTreeItem_normalBackground;
            BtnTreeItem6.Background = BtnTreeItem_normalBackground;
            BtnTreeItem7.Background = BtnTreeItem_normalBackground;
            BtnTreeItem8.Background = BtnTreeItem_normalBackground;
            BtnTreeItem9.Background = BtnTreeItem_normalBackground;
            BtnTreeItem10.Background = BtnTreeItem_normalBackground;
            BtnTreeItem11.Background = BtnTreeItem_normalBackground;
            BtnTreeItemApp.Background = BtnTreeItem_normalBackground;
            BtnTreeItemApp1.Background = BtnTreeItem_normalBackground;
            BtnTreeItemApp2.Background = BtnTreeItem_normalBackground;
            BtnTreeItemCustom.Visibility = Visibility.Collapsed;

            MenuItem1.Visibility = Visibility.Collapsed;
            MenuItem2.Visibility = Visibility.Visible;
            MenuItem3.Visibility = Visibility.Collapsed;
            MenuItem4.Visibility = Visibility.Visible;
            MenuItem5.Visibility = Visibility.Collapsed;
            MenuItem6.Visibility = Visibility.Collapsed;
            MenuItem7.Visibility = Visibility.Collapsed;
            MenuItem8.Visibility = Visibility.Collapsed;
            MenuItem9.Visibility = Visibility.Collapsed;
            MenuItem10.Visibility = Visibility.Collapsed;
            MenuItem11.Visibility = Visibility.Collapsed;
            MenuItemApp1.Visibility = Visibility.Collapsed;
            MenuItemApp2.Visibility = Visibility.Collapsed;
            MenuItemColorTest.Visibility = Visibility.Collapsed;
            colorTestFlag = 0;
        }

        private void BtnTreeItem5_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern as BtnTreeItem4_Click, with MenuItem5 as the page's own panel.
            BtnTreeItem1.Background = BtnTreeItem_normalBackground;
            BtnTreeItem2.Background = BtnTreeItem_normalBackground;
            BtnTreeItem3.Background = BtnTreeItem_normalBackground;
            BtnTreeItem4.Background = BtnTreeItem_normalBackground;
            BtnTreeItem5.Background = BtnTreeItem_selectedBackground;
            BtnTreeItem6.Background = BtnTreeItem_normalBackground;
            BtnTreeItem7.Background = BtnTreeItem_normalBackground;
            BtnTreeItem8.Background = BtnTreeItem_normalBackground;
            BtnTreeItem9.Background = BtnTreeItem_normalBackground;
            BtnTreeItem10.Background = BtnTreeItem_normalBackground;
            BtnTreeItem11.Background = BtnTreeItem_normalBackground;
            BtnTreeItemApp.Background = BtnTreeItem_normalBackground;
            BtnTreeItemApp1.Background = BtnTreeItem_normalBackground;
            BtnTreeItemApp2.Background = BtnTreeItem_normalBackground;
            BtnTreeItemCustom.Visibility = Visibility.Collapsed;

            MenuItem1.Visibility = Visibility.Collapsed;
            MenuItem2.Visibility = Visibility.Visible;
            MenuItem3.Visibility = Visibility.Collapsed;
            MenuItem4.Visibility = Visibility.Collapsed;
            MenuItem5.Visibility = Visibility.Visible;
            MenuItem6.Visibility = Visibility.Collapsed;
            MenuItem7.Visibility = Visibility.Collapsed;
            MenuItem8.Visibility = Visibility.Collapsed;
            MenuItem9.Visibility = Visibility.Collapsed;
            MenuItem10.Visibility = Visibility.Collapsed;
            MenuItem11.Visibility = Visibility.Collapsed;
            MenuItemApp1.Visibility = Visibility.Collapsed;
            MenuItemApp2.Visibility = Visibility.Collapsed;
            MenuItemColorTest.Visibility = Visibility.Collapsed;
            colorTestFlag = 0;
        }

        private void BtnTreeItem6_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern as BtnTreeItem4_Click, with MenuItem6 as the page's own panel.
            BtnTreeItem1.Background = BtnTreeItem_normalBackground;
            BtnTreeItem2.Background = BtnTreeItem_normalBackground;
            BtnTreeItem3.Background = BtnTreeItem_normalBackground;
            BtnTreeItem4.Background = BtnTreeItem_normalBackground;
            BtnTreeItem5.Background = BtnTreeItem_normalBackground;
            BtnTreeItem6.Background = BtnTreeItem_selectedBackground;
            BtnTreeItem7.Background = BtnTreeItem_normalBackground;
            BtnTreeItem8.Background = BtnTreeItem_normalBackground;
            BtnTreeItem9.Background = BtnTreeItem_normalBackground;
            BtnTreeItem10.Background = BtnTreeItem_normalBackground;
            BtnTreeItem11.Background = BtnTreeItem_normalBackground;
            BtnTreeItemApp.Background = BtnTreeItem_normalBackground;
            BtnTreeItemApp1.Background = BtnTreeItem_normalBackground;
            BtnTreeItemApp2.Background = BtnTreeItem_normalBackground;
            BtnTreeItemCustom.Visibility = Visibility.Collapsed;

            MenuItem1.Visibility = Visibility.Collapsed;
            MenuItem2.Visibility = Visibility.Visible;
            MenuItem3.Visibility = Visibility.Collapsed;
            MenuItem4.Visibility = Visibility.Collapsed;
            MenuItem5.Visibility = Visibility.Collapsed;
            MenuItem6.Visibility = Visibility.Visible;
            MenuItem7.Visibility = Visibility.Collapsed;
            MenuItem8.Visibility = Visibility.Collapsed;
            MenuItem9.Visibility = Visibility.Collapsed;
            MenuItem10.Visibility = Visibility.Collapsed;
            MenuItem11.Visibility = Visibility.Collapsed;
            MenuItemApp1.Visibility = Visibility.Collapsed;
            MenuItemApp2.Visibility = Visibility.Collapsed;
            MenuItemColorTest.Visibility = Visibility.Collapsed;
            colorTestFlag = 0;
        }

        private void BtnTreeItem7_Click(object sender, RoutedEventArgs e)
        {
            // Selecting treeItem7 lets TreeView_ItemChanged show MenuItem7 and collapse all
            // groups, and BtnTreeItem7_pressed then sets the highlight.
            treeItem7.IsSelected = true;
            BtnTreeItem7_pressed();
        }
        private void BtnTreeItem7_pressed()
        {
            // The constructor calls this without selecting treeItem7, so at start this call sets
            // only the highlight and the placeholder, and panel visibility is not changed by it.
            BtnTreeItem1.Background = BtnTreeItem_normalBackground;
            BtnTreeItem2.Background = BtnTreeItem_normalBackground;
            BtnTreeItem3.Background = BtnTreeItem_normalBackground;
            BtnTreeItem4.Background = BtnTreeItem_normalBackground;
            BtnTreeItem5.Background = BtnTreeItem_normalBackground;
            BtnTreeItem6.Background = BtnTreeItem_normalBackground;
            BtnTreeItem7.Background = BtnTreeItem_selectedBackground;
            BtnTreeItem8.Background = BtnTreeItem_normalBackground;
            BtnTreeItem9.Background = BtnTreeItem_normalBackground;
            BtnTreeItem10.Background = BtnTreeItem_normalBackground;
            BtnTreeItem11.Background = BtnTreeItem_normalBackground;
            BtnTreeItemApp.Background = BtnTreeItem_normalBackground;
            BtnTreeItemApp1.Background = BtnTreeItem_normalBackground;
            BtnTreeItemApp2.Background = BtnTreeItem_normalBackground;
            BtnTreeItemCustom.Visibility = Visibility.Collapsed;

            // At start, the box has just been emptied by the constructor, so this fills it; the
            // constructor then sets the same text again at its end.
            if (EP_SSsetting_path.Text.Length == 0)
            {
                EP_SSsetting_path.Text = (string)Resources["str_noSettingFileSlide"];
            }
        }
    }
}
