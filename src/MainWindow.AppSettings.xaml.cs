using Ionic.Zip;
using MahApps.Metro.Controls;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms.Integration;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using System.Windows.Media.TextFormatting;
using System.Windows.Shapes;


namespace epSettingApp {
    /// <summary>
    /// MainWindow
    /// </summary>
    public partial class MainWindow : MahApps.Metro.Controls.MetroWindow {
        
        private void BtnTreeItem8_Click(object sender, System.Windows.RoutedEventArgs e) {
            treeItem8.IsSelected = true;

            BtnTreeItem1.Background = BtnTreeItem_normalBackground;
            BtnTreeItem2.Background = BtnTreeItem_normalBackground;
            BtnTreeItem3.Background = BtnTreeItem_normalBackground;
            BtnTreeItem4.Background = BtnTreeItem_normalBackground;
            BtnTreeItem5.Background = BtnTreeItem_normalBackground;
            BtnTreeItem6.Background = BtnTreeItem_normalBackground;
            BtnTreeItem7.Background = BtnTreeItem_normalBackground;
            BtnTreeItem8.Background = BtnTreeItem_selectedBackground;
            BtnTreeItem9.Background = BtnTreeItem_normalBackground;
            BtnTreeItem10.Background = BtnTreeItem_normalBackground;
            BtnTreeItem11.Background = BtnTreeItem_normalBackground;
            BtnTreeItemApp.Background = BtnTreeItem_normalBackground;
            BtnTreeItemApp1.Background = BtnTreeItem_normalBackground;
            BtnTreeItemApp2.Background = BtnTreeItem_normalBackground;
            BtnTreeItemCustom.Visibility = Visibility.Hidden;

            if (treeItem8_status == false) {
                treeItem8_status = true;
                treeItem8.IsExpanded = true;
                treeItem8_arrow.Source = new BitmapImage(new Uri("/Resources/up_white.png", UriKind.Relative));
                BtnTreeItem9_pressed();
            }
            else {
                treeItem8_status = false;
                treeItem8.IsExpanded = false;
                treeItem8_arrow.Source = new BitmapImage(new Uri("/Resources/down_white.png", UriKind.Relative));
            }
            if (ES_setting_path.Text.Length == 0) {
                ES_setting_path.Text = (string)this.Resources["str_noSettingFile"];
            }
        }
        
        private void BtnTreeItem9_Click(object sender, System.Windows.RoutedEventArgs e) {
            BtnTreeItem9_pressed();
        }

        private void BtnTreeItem9_pressed() {
            treeItem9.IsSelected = true;

            BtnTreeItem1.Background = BtnTreeItem_normalBackground;
            BtnTreeItem2.Background = BtnTreeItem_normalBackground;
            BtnTreeItem3.Background = BtnTreeItem_normalBackground;
            BtnTreeItem4.Background = BtnTreeItem_normalBackground;
            BtnTreeItem5.Background = BtnTreeItem_normalBackground;
            BtnTreeItem6.Background = BtnTreeItem_normalBackground;
            BtnTreeItem7.Background = BtnTreeItem_normalBackground;
            BtnTreeItem8.Background = BtnTreeItem_normalBackground;
            BtnTreeItem9.Background = BtnTreeItem_selectedBackground;
            BtnTreeItem10.Background = BtnTreeItem_normalBackground;
            BtnTreeItem11.Background = BtnTreeItem_normalBackground;
            BtnTreeItemApp.Background = BtnTreeItem_normalBackground;
            BtnTreeItemApp1.Background = BtnTreeItem_normalBackground;
            BtnTreeItemApp2.Background = BtnTreeItem_normalBackground;
            BtnTreeItemCustom.Visibility = Visibility.Hidden;
            MenuItem1.Visibility = Visibility.Hidden;
            MenuItem2.Visibility = Visibility.Hidden;
            MenuItem3.Visibility = Visibility.Hidden;
            MenuItem4.Visibility = Visibility.Hidden;
            MenuItem5.Visibility = Visibility.Hidden;
            MenuItem6.Visibility = Visibility.Hidden;
            MenuItem7.Visibility = Visibility.Hidden;
            MenuItem8.Visibility = Visibility.Visible;
            MenuItem9.Visibility = Visibility.Visible;
            MenuItem10.Visibility = Visibility.Hidden;
            MenuItem11.Visibility = Visibility.Hidden;
            MenuItemApp1.Visibility = Visibility.Hidden;
            MenuItemApp2.Visibility = Visibility.Hidden;
            MenuItemColorTest.Visibility = Visibility.Hidden;
            colorTestFlag = 0;
        }
        
        private void BtnTreeItem10_Click(object sender, System.Windows.RoutedEventArgs e) {
            BtnTreeItem1.Background = BtnTreeItem_normalBackground;
            BtnTreeItem2.Background = BtnTreeItem_normalBackground;
            BtnTreeItem3.Background = BtnTreeItem_normalBackground;
            BtnTreeItem4.Background = BtnTreeItem_normalBackground;
            BtnTreeItem5.Background = BtnTreeItem_normalBackground;
            BtnTreeItem6.Background = BtnTreeItem_normalBackground;
            BtnTreeItem7.Background = BtnTreeItem_normalBackground;
            BtnTreeItem8.Background = BtnTreeItem_normalBackground;
            BtnTreeItem9.Background = BtnTreeItem_normalBackground;
            BtnTreeItem10.Background = BtnTreeItem_selectedBackground;
            BtnTreeItem11.Background = BtnTreeItem_normalBackground;
            BtnTreeItemApp.Background = BtnTreeItem_normalBackground;
            BtnTreeItemApp1.Background = BtnTreeItem_normalBackground;
            BtnTreeItemApp2.Background = BtnTreeItem_normalBackground;
            BtnTreeItemCustom.Visibility = Visibility.Hidden;
            MenuItem1.Visibility = Visibility.Hidden;
            MenuItem2.Visibility = Visibility.Hidden;
            MenuItem3.Visibility = Visibility.Hidden;
            MenuItem4.Visibility = Visibility.Hidden;
            MenuItem5.Visibility = Visibility.Hidden;
            MenuItem6.Visibility = Visibility.Hidden;
            MenuItem7.Visibility = Visibility.Hidden;
            MenuItem8.Visibility = Visibility.Visible;
            MenuItem9.Visibility = Visibility.Hidden;
            MenuItem10.Visibility = Visibility.Visible;
            MenuItem11.Visibility = Visibility.Hidden;
            MenuItemApp1.Visibility = Visibility.Hidden;
            MenuItemApp2.Visibility = Visibility.Hidden;
            MenuItemColorTest.Visibility = Visibility.Hidden;
            colorTestFlag = 0;
        }
        
        private void BtnTreeItem11_Click(object sender, System.Windows.RoutedEventArgs e) {
            BtnTreeItem1.Background = BtnTreeItem_normalBackground;
            BtnTreeItem2.Background = BtnTreeItem_normalBackground;
            BtnTreeItem3.Background = BtnTreeItem_normalBackground;
            BtnTreeItem4.Background = BtnTreeItem_normalBackground;
            BtnTreeItem5.Background = BtnTreeItem_normalBackground;
            BtnTreeItem6.Background = BtnTreeItem_normalBackground;
            BtnTreeItem7.Background = BtnTreeItem_normalBackground;
            BtnTreeItem8.Background = BtnTreeItem_normalBackground;
            BtnTreeItem9.Background = BtnTreeItem_normalBackground;
            BtnTreeItem10.Background = BtnTreeItem_normalBackground;
            BtnTreeItem11.Background = BtnTreeItem_selectedBackground;
            BtnTreeItemApp.Background = BtnTreeItem_normalBackground;
            BtnTreeItemApp1.Background = BtnTreeItem_normalBackground;
            BtnTreeItemApp2.Background = BtnTreeItem_normalBackground;
            BtnTreeItemCustom.Visibility = Visibility.Hidden;
            MenuItem1.Visibility = Visibility.Hidden;
            MenuItem2.Visibility = Visibility.Hidden;
            MenuItem3.Visibility = Visibility.Hidden;
            MenuItem4.Visibility = Visibility.Hidden;
            MenuItem5.Visibility = Visibility.Hidden;
            MenuItem6.Visibility = Visibility.Hidden;
            MenuItem7.Visibility = Visibility.Hidden;
            MenuItem8.Visibility = Visibility.Visible;
            MenuItem9.Visibility = Visibility.Hidden;
            MenuItem10.Visibility = Visibility.Hidden;
            MenuItem11.Visibility = Visibility.Visible;
            MenuItemApp1.Visibility = Visibility.Hidden;
            MenuItemApp2.Visibility = Visibility.Hidden;
            MenuItemColorTest.Visibility = Visibility.Hidden;
            colorTestFlag = 0;
        }
        
        private void BtnTreeItemApp_Click(object sender, System.Windows.RoutedEventArgs e) {
            treeItemApp.IsSelected = true;

            BtnTreeItem1.Background = BtnTreeItem_normalBackground;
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
            BtnTreeItemApp.Background = BtnTreeItem_selectedBackground;
            BtnTreeItemApp1.Background = BtnTreeItem_normalBackground;
            BtnTreeItemApp2.Background = BtnTreeItem_normalBackground;
            BtnTreeItemCustom.Visibility = Visibility.Hidden;

            if (treeItemApp_status == false) {
                treeItemApp_status = true;
                treeItemApp.IsExpanded = true;
                treeItemApp_arrow.Source = new BitmapImage(new Uri("/Resources/up_white.png", UriKind.Relative));
                BtnTreeItemApp1_pressed();
            }
            else {
                treeItemApp_status = false;
                treeItemApp.IsExpanded = false;
                treeItemApp_arrow.Source = new BitmapImage(new Uri("/Resources/down_white.png", UriKind.Relative));
            }
        }
        
        private void BtnTreeItemApp1_Click(object sender, System.Windows.RoutedEventArgs e) {
            BtnTreeItemApp1_pressed();
        }

        private void BtnTreeItemApp1_pressed() {
            treeItemApp0.IsSelected = true;

            BtnTreeItem1.Background = BtnTreeItem_normalBackground;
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
            BtnTreeItemApp1.Background = BtnTreeItem_selectedBackground;
            BtnTreeItemApp2.Background = BtnTreeItem_normalBackground;
            BtnTreeItemCustom.Visibility = Visibility.Hidden;
            MenuItem1.Visibility = Visibility.Hidden;
            MenuItem2.Visibility = Visibility.Hidden;
            MenuItem3.Visibility = Visibility.Hidden;
            MenuItem4.Visibility = Visibility.Hidden;
            MenuItem5.Visibility = Visibility.Hidden;
            MenuItem6.Visibility = Visibility.Hidden;
            MenuItem7.Visibility = Visibility.Hidden;
            MenuItem8.Visibility = Visibility.Hidden;
            MenuItem9.Visibility = Visibility.Hidden;
            MenuItem10.Visibility = Visibility.Hidden;
            MenuItem11.Visibility = Visibility.Hidden;
            MenuItemApp1.Visibility = Visibility.Visible;
            MenuItemApp2.Visibility = Visibility.Hidden;
            MenuItemColorTest.Visibility = Visibility.Hidden;
            colorTestFlag = 0;

            startup_status = int.Parse(GetValueString("SETTINGS", "StartupStatus", inifile));
            if (startup_status == 1) {
                APsetting_StartupEnable.IsOn = true;
            }
            else {
                APsetting_StartupEnable.IsOn = false;
            }
            if (int.Parse(GetValueString("SETTINGS", "UseEncrypt", inifile)) == 1) {
                APsetting_EncryptKey.IsOn = true;
            }
            else {
                APsetting_EncryptKey.IsOn = false;
            }
        }

        private void BtnTreeItemApp2_Click(object sender, System.Windows.RoutedEventArgs e) {
            BtnTreeItem1.Background = BtnTreeItem_normalBackground;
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
            BtnTreeItemApp2.Background = BtnTreeItem_selectedBackground;
            BtnTreeItemCustom.Visibility = Visibility.Hidden;
            MenuItem1.Visibility = Visibility.Hidden;
            MenuItem2.Visibility = Visibility.Hidden;
            MenuItem3.Visibility = Visibility.Hidden;
            MenuItem4.Visibility = Visibility.Hidden;
            MenuItem5.Visibility = Visibility.Hidden;
            MenuItem6.Visibility = Visibility.Hidden;
            MenuItem7.Visibility = Visibility.Hidden;
            MenuItem8.Visibility = Visibility.Hidden;
            MenuItem9.Visibility = Visibility.Hidden;
            MenuItem10.Visibility = Visibility.Hidden;
            MenuItem11.Visibility = Visibility.Hidden;
            MenuItemApp1.Visibility = Visibility.Hidden;
            MenuItemApp2.Visibility = Visibility.Visible;
            MenuItemColorTest.Visibility = Visibility.Hidden;
            colorTestFlag = 1;
            colorTestFlag1 = 0;
            colorTestFlag2 = 0;
            colorTestFlag3 = 0;
            colorTestFlag4 = 0;
        }
        
        private void BtnTreeItemCustom_Click(object sender, System.Windows.RoutedEventArgs e) {
            treeItemCustom.IsSelected = true;

            BtnTreeItem1.Background = BtnTreeItem_normalBackground;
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
            BtnTreeItemCustom.Background = BtnTreeItem_normalBackground;
            BtnTreeItemColor.Background = BtnTreeItem_normalBackground;

            if (treeItemCustom_status == false) {
                treeItemCustom_status = true;
                treeItemCustom.IsExpanded = true;
                treeItemCustom_arrow.Source = new BitmapImage(new Uri("/Resources/up_white.png", UriKind.Relative));
            }
            else {
                treeItemCustom_status = false;
                treeItemCustom.IsExpanded = false;
                treeItemCustom_arrow.Source = new BitmapImage(new Uri("/Resources/down_white.png", UriKind.Relative));
            }
        }
        
        private void BtnTreeItemColor_Click(object sender, System.Windows.RoutedEventArgs e) {
            BtnTreeItem1.Background = BtnTreeItem_normalBackground;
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
            BtnTreeItemCustom.Background = BtnTreeItem_normalBackground;
            BtnTreeItemColor.Background = BtnTreeItem_selectedBackground;
            MenuItem1.Visibility = Visibility.Hidden;
            MenuItem2.Visibility = Visibility.Hidden;
            MenuItem3.Visibility = Visibility.Hidden;
            MenuItem4.Visibility = Visibility.Hidden;
            MenuItem5.Visibility = Visibility.Hidden;
            MenuItem6.Visibility = Visibility.Hidden;
            MenuItem7.Visibility = Visibility.Hidden;
            MenuItem8.Visibility = Visibility.Hidden;
            MenuItem9.Visibility = Visibility.Hidden;
            MenuItem10.Visibility = Visibility.Hidden;
            MenuItem11.Visibility = Visibility.Hidden;
            MenuItemApp1.Visibility = Visibility.Hidden;
            MenuItemApp2.Visibility = Visibility.Hidden;
            MenuItemColorTest.Visibility = Visibility.Visible;
            colorTestFlag = 0;
        }

        private void EPsetting_SettingReset_Click(object sender, RoutedEventArgs e) {
            MsgDialog msgd = new MsgDialog();
            msgd.Owner = this;
            msgd.msgDialog.Content = this.Resources["str_EPsettingReset"];
            msgd.btn_OK.Content = this.Resources["str_Reset"];
            bool? dr = msgd.ShowDialog();
            if (dr == true) {
                EPsettings_clear();
            }
        }

        private void APsetting_EncryptKey_checked(object sender, RoutedEventArgs e) {
            if (APsetting_EncryptKey.IsOn == true) {
                WriteValueString("SETTINGS", "UseEncrypt", "1", inifile);
            }
            else {
                WriteValueString("SETTINGS", "UseEncrypt", "0", inifile);
            }
        }

        private void APsetting_StartupEnable_checked(object sender, RoutedEventArgs e) {
            if (APsetting_StartupEnable.IsOn == true) {
                WriteValueString("SETTINGS", "StartupStatus", "1", inifile);
            }
            else {
                WriteValueString("SETTINGS", "StartupStatus", "0", inifile);
            }
        }

        private const int KeyLength = 16;

        private static byte[] GenerateByteKey(string password) {
            byte[] passwordBytes = Encoding.UTF8.GetBytes(password);
            byte[] key = new byte[KeyLength];
            for (int i = 0; i < KeyLength; i++) {
                key[i] = (i < passwordBytes.Length) ? passwordBytes[i] : (byte)0;
            }
            return key;
        }

        public static void Encrypt(Stream ifs, Stream ofs, string password) {
            byte[] key = GenerateByteKey(password);
            using var aes = new System.Security.Cryptography.AesCryptoServiceProvider() {
                BlockSize = 128,
                KeySize = 128,
                Mode = System.Security.Cryptography.CipherMode.CBC,
                Padding = System.Security.Cryptography.PaddingMode.PKCS7,
                Key = key
            };
            aes.GenerateIV();
            var iv = aes.IV;
            ofs.Write(iv, 0, KeyLength);
            using (var transform = aes.CreateEncryptor()) {
                using (var cs = new System.Security.Cryptography.CryptoStream(ofs, transform, System.Security.Cryptography.CryptoStreamMode.Write)) {
                    while (true) {
                        byte[] byte_array = new byte[1024];
                        int readBytes = ifs.Read(byte_array, 0, byte_array.Length);
                        if (readBytes <= 0) break;
                        cs.Write(byte_array, 0, readBytes);
                    }
                }
            }
        }

        public static void Decrypt(Stream ifs, Stream ofs, string password) {
            byte[] key = GenerateByteKey(password);
            using var aes = new System.Security.Cryptography.AesCryptoServiceProvider() {
                BlockSize = 128,
                KeySize = 128,
                Mode = System.Security.Cryptography.CipherMode.CBC,
                Padding = System.Security.Cryptography.PaddingMode.PKCS7,
                Key = key
            };
            var iv = new byte[KeyLength];
            ifs.Read(iv, 0, KeyLength);
            aes.IV = iv;

            using (var transform = aes.CreateDecryptor()) {
                using (var cs = new System.Security.Cryptography.CryptoStream(ofs, transform, System.Security.Cryptography.CryptoStreamMode.Write)) {
                    while (true) {
                        byte[] byte_array = new byte[1024];
                        int readBytes = ifs.Read(byte_array, 0, byte_array.Length);
                        if (readBytes <= 0) break;
                        cs.Write(byte_array, 0, readBytes);
                    }
                }
            }
        }
        public static string CalcSHA256(string text) {
            using (SHA256 sha256 = SHA256.Create()) {
                StringBuilder strBuilder = new StringBuilder();
                foreach (byte b in sha256.ComputeHash(Encoding.UTF8.GetBytes(text))) {
                    strBuilder.Append(b.ToString("x2"));
                }
                return strBuilder.ToString();
            }
        }

        /// <summary>
        /// source is a file or a folder (every file in it, without subfolders). The archive is
        /// written to Path.Combine(folder of source, zipName), replacing an existing one; "" means
        /// no password.
        /// </summary>
        public static bool Zip_fromFile(string source, string zipName, string password) {
            try {
                string zipPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(source), zipName);
                if (File.Exists(zipPath)) {
                    File.Delete(zipPath);
                }
                using (ZipFile zip = new ZipFile()) {
                    if (password != "") {
                        zip.Password = password;
                    }
                    if (Directory.Exists(source)) {
                        zip.AddFiles(Directory.GetFiles(source), false, "");
                    }
                    else {
                        zip.AddFile(source, "");
                    }
                    zip.Save(zipPath);
                }
                return true;
            }
            catch {
                Log("Zip_fromFile(" + zipName + ") : error");
                return false;
            }
        }

        /// <summary>
        /// Extracts every entry into tmpOperationDir and returns tmpOperationDir without its trailing backslash.
        /// A missing or wrong password throws, so callers can try the next key.
        /// </summary>
        public string Unzip_toFile(string zipPath, string password) {
            using (ZipFile zip = ZipFile.Read(zipPath)) {
                foreach (ZipEntry entry in zip) {
                    entry.ExtractWithPassword(tmpOperationDir, ExtractExistingFileAction.OverwriteSilently, password == "" ? null : password);
                }
            }
            return tmpOperationDir.TrimEnd('\\');
        }

        private void Btn_Setting_AllReset_Click(object sender, RoutedEventArgs e) {
            MsgDialog msgd = new MsgDialog();
            msgd.Owner = this;
            msgd.msgDialog.Content = this.Resources["str_AllsettingReset"].ToString().Replace("&#xa;", "\n");
            msgd.msgDialog.FontSize = 16;
            msgd.msgDialog.Margin = new Thickness(0, 25, 0, 0);
            msgd.btn_OK.Content = this.Resources["str_Reset"];
            bool? dr = msgd.ShowDialog();
            if (dr == true) {
                try {
                    if (Send_Command("ALL_RESET") == true) {
                        EP_SSsetting_clear();
                        EPstatus_clear();
                        EPsettings_clear();
                        ESsettings_clear();
                        APsetting_EncryptKey.IsOn = false;
                    }
                }
                catch {
                    Log("Fail (0) - Error - ALL_RESET");
                }
            }
        }

        private void EP_SSsetting_intervalh_Selected(object sender, SelectionChangedEventArgs e) {
            if (EP_SSsetting_intervalh.SelectedItem.ToString() == "24") {
                EP_SSsetting_interval.Text = "0";
                EP_SSsetting_interval.IsEnabled = false;
            }
            else {
                EP_SSsetting_interval.IsEnabled = true;
            }
        }

        private void EP_SSsetting_interval_Selected(object sender, SelectionChangedEventArgs e) {
        }

        private void EPsetting_autoslide_checked(object sender, RoutedEventArgs e) {
            if (EP_SSsetting_autoSlide.IsOn == true) {
                EP_SSsetting_intervalh.IsEnabled = true;
                EP_SSsetting_interval.IsEnabled = true;
            }
            else {
                EP_SSsetting_intervalh.IsEnabled = false;
                EP_SSsetting_interval.IsEnabled = false;
            }
        }

        #region Others
        private int colorTestFlag, colorTestFlag1, colorTestFlag2, colorTestFlag3, colorTestFlag4;
        private bool _contentLoaded;

        public static void Log(string logMessage) {
            try {
                using (StreamWriter w = new StreamWriter(logfile, true)) {
                    w.WriteLine("[" + DateTime.Now.ToShortDateString() + ":" + DateTime.Now.ToLongTimeString() + "]" + "  :" + logMessage);
                }
            }
            catch (System.IO.IOException) {
            }
        }

        private void textBox_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e) {
            var regex = new Regex("[0-9]");
            e.Handled = !regex.IsMatch(e.Text);
        }

        private void textBox_PreviewExecuted(object sender, ExecutedRoutedEventArgs e) {
            if (e.Command == ApplicationCommands.Paste)
                e.Handled = true;
        }

        private bool Send_Command(string command) {
            try {
                if (DeviceSelect.CheckEPdevice().Contains("EP-")) {
                    int useEncrypt = 0;
                    if (File.Exists(inifile)) {
                        useEncrypt = int.Parse(GetValueString("SETTINGS", "UseEncrypt", inifile));
                    }
                    MsgDialog msgd = new MsgDialog();
                    msgd.Owner = this;
                    if (command != "ALL_RESET") {
                        msgd.msgDialog.Content = this.Resources["str_sendCommand"];
                    }
                    else {
                        msgd.msgDialog.Content = this.Resources["str_sendCommand2"];
                    }
                    msgd.btn_OK.Content = this.Resources["str_send"];
                    bool? dr = msgd.ShowDialog();
                    if (dr == true) {
                        string commandfile = System.IO.Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\tmp\\ConfigurationService\\Operation\\Command.dat";
                        using (StreamWriter sw = new StreamWriter(commandfile, false, Encoding.UTF8)) {
                            sw.WriteLine(command);
                        }

                        if (useEncrypt == 1) {
                            EncryptControl_unzip encrypt_dlg = new EncryptControl_unzip();
                            encrypt_dlg.Owner = this;
                            dr = encrypt_dlg.ShowDialog();
                            if (dr == true) {
                                Zip_fromFile(commandfile, "Command.zip", encryptKey);
                            }
                            else {
                                return false;
                            }
                        }
                        else {
                            Zip_fromFile(commandfile, "Command.zip", "");
                        }

                        EP_setting_delete("ConfigurationService\\Operation", "Result_Command.txt");

                        if (EP_setting_upload("ConfigurationService\\Operation", "Command.zip") == true) {
                            Log("Command send : " + command);
                            MsgDialog2 msgd2 = new MsgDialog2();
                            msgd2.Owner = this;
                            msgd2.msgDialog2.Content = this.Resources["str_sendCompleted"];
                            dr = msgd2.ShowDialog();
                            if (dr == true) {
                                resultTimer.Tick -= Timer_Tick_result;
                                resultTimer.Tick += new EventHandler(Timer_Tick_result);
                                resultTimer.Interval = new TimeSpan(0, 0, 2);
                                resultTimer.Tag = "command";
                                timercount = 0;
                                resultTimer.Start();
                            }
                            return true;
                        }
                    }
                }
                else {
                    MsgDialog2 msgd2 = new MsgDialog2();
                    msgd2.Owner = this;
                    msgd2.msgDialog2.Content = this.Resources["str_connectError"];
                    msgd2.ShowDialog();
                    return false;
                }
            }
            catch {
                Log("Send_Command : error");
                return false;
            }
            return false;
        }

        private void Color_test_131_Click(object sender, RoutedEventArgs e) {
            Send_ColorTest("131");
        }

        private void Color_test_251_Click(object sender, RoutedEventArgs e) {
            Send_ColorTest("251");
        }

        // Sends the colour test number as image_test.zip; Timer_Tick_result (Tag "image") awaits Result_image_test.txt.
        private void Send_ColorTest(string testNo) {
            try {
                if (DeviceSelect.CheckEPdevice().Contains("EP-")) {
                    int useEncrypt = 0;
                    if (File.Exists(inifile)) {
                        useEncrypt = int.Parse(GetValueString("SETTINGS", "UseEncrypt", inifile));
                    }
                    MsgDialog msgd = new MsgDialog();
                    msgd.Owner = this;
                    msgd.msgDialog.Content = this.Resources["str_sendCommand"];
                    msgd.btn_OK.Content = this.Resources["str_send"];
                    bool? dr = msgd.ShowDialog();
                    if (dr == true) {
                        string testfile = tmpOperationDir + "image_test.dat";
                        using (StreamWriter sw = new StreamWriter(testfile, false, Encoding.UTF8)) {
                            sw.WriteLine(testNo);
                        }

                        if (useEncrypt == 1) {
                            EncryptControl_unzip encrypt_dlg = new EncryptControl_unzip();
                            encrypt_dlg.Owner = this;
                            dr = encrypt_dlg.ShowDialog();
                            if (dr == true) {
                                Zip_fromFile(testfile, "image_test.zip", encryptKey);
                            }
                            else {
                                return;
                            }
                        }
                        else {
                            Zip_fromFile(testfile, "image_test.zip", "");
                        }

                        EP_setting_delete("ConfigurationService\\Operation", "Result_image_test.txt");

                        if (EP_setting_upload("ConfigurationService\\Operation", "image_test.zip") == true) {
                            Log("Image test send : " + testNo);
                            MsgDialog2 msgd2 = new MsgDialog2();
                            msgd2.Owner = this;
                            msgd2.msgDialog2.Content = this.Resources["str_sendCompleted"];
                            dr = msgd2.ShowDialog();
                            if (dr == true) {
                                resultTimer.Tick -= Timer_Tick_result;
                                resultTimer.Tick += new EventHandler(Timer_Tick_result);
                                resultTimer.Interval = new TimeSpan(0, 0, 2);
                                resultTimer.Tag = "image";
                                timercount = 0;
                                resultTimer.Start();
                            }
                        }
                    }
                }
                else {
                    MsgDialog2 msgd2 = new MsgDialog2();
                    msgd2.Owner = this;
                    msgd2.msgDialog2.Content = this.Resources["str_connectError"];
                    msgd2.ShowDialog();
                }
            }
            catch {
                Log("Send_ColorTest : error");
            }
        }

        private void ColorTest_flag(object sender, MouseButtonEventArgs e) {
            try {
                double X = e.GetPosition(this).X;
                double Y = e.GetPosition(this).Y;

                if (X < 100 && Y > 620) {
                    colorTestFlag1 = 1;
                } else if (X > 1200 && Y < 100) {
                    colorTestFlag2 = 1;
                }
                else if (X > 1200 && Y > 620) {
                    colorTestFlag3 = 1;
                }
                else if (X < 100 && Y < 100) {
                    colorTestFlag4 = 1;
                }
                else {
                    colorTestFlag = 0;
                    colorTestFlag1 = 0;
                    colorTestFlag2 = 0;
                    colorTestFlag3 = 0;
                    colorTestFlag4 = 0;
                }
                if (colorTestFlag == 1 && colorTestFlag1 == 1 && colorTestFlag2 == 1 && colorTestFlag3 == 1 && colorTestFlag4 == 1) {
                    BtnTreeItemCustom.Visibility = Visibility.Visible;
                    BtnTreeItemCustom.Background = BtnTreeItem_normalBackground;
                    treeItemApp.IsExpanded = false;
                    treeItemApp_status = false;
                    treeItemApp_arrow.Source = new BitmapImage(new Uri("/Resources/down_white.png", UriKind.Relative));
                    colorTestFlag = 0;
                    colorTestFlag1 = 0;
                    colorTestFlag2 = 0;
                    colorTestFlag3 = 0;
                    colorTestFlag4 = 0;
                }
            }
            catch {
            }
        }
        #endregion

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/EPsetting;component/mainwindow.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }
    }
}
