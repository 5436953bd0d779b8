/*
 * Loads device status and settings into the main window's controls, and runs the request-and-poll
 * exchange with a connected device. EPSettings_get writes and uploads a command archive, then
 * starts settingsTimer and resultTimer. Timer_Tick downloads Settings_info.zip and, once it is
 * ready, passes the .dat files in tmpOperationDir to GetStatus_SettingsData_fromFile or
 * GetESsettingsData_fromFile. Timer_Tick_result and Timer_Tick_password read one-line result files
 * and report their codes. These handlers share the timercount field, the pdlg progress dialog and
 * settingsTimer, and each failure code they handle stops settingsTimer. EPsettings_load and
 * EPsettings_clear fill the same form from a chosen file or from a default file.
 */
using MahApps.Metro.Controls;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Text;
using System.Net;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using System.Text.Encodings.Web;
using Ionic.Zip;


namespace epSettingApp
{
    /// <summary>
    /// MainWindow.xaml
    /// </summary>
    public partial class MainWindow : MahApps.Metro.Controls.MetroWindow
    {
        /// <summary>
        /// Fills the status labels and every setting control from one .dat file and returns true
        /// only if all steps finish. A missing file returns false with no message. Any exception is
        /// logged and returns false, but the controls filled before the failing step keep their new
        /// values.
        /// </summary>
        public bool GetStatus_SettingsData_fromFile(string fileName)
        {
            try
            {
                // A missing file is checked first, so the wrong-extension dialog appears only for
                // files that exist.
                if (File.Exists(fileName) == false)
                {
                    return false;
                }
                // The test is Contains, not EndsWith, so a name such as "a.dat.zip" passes it.
                if (!fileName.Contains(".dat"))
                {
                    MsgDialog2 msgbox = new MsgDialog2();
                    msgbox.Owner = this;
                    msgbox.msgDialog2.Content = Resources["str_selectFile"];
                    msgbox.ShowDialog();
                    return false;
                }

                // The same file is parsed twice. ep_sta_set feeds most controls, while ep_set
                // supplies DefaultApp, part of the Wi-Fi security mapping and Timezone.
                JsonCreator jsonCreator = new JsonCreator();
                ep_sta_set = jsonCreator.Parse_status_setting(fileName);
                ep_set = jsonCreator.Parse_setting(fileName);

                EPstatus_model.Content = ep_sta_set.Status.Model;
                EPstatus_SN.Content = ep_sta_set.Status.SerialNo;
                EPstatus_panelInfo.Content = ep_sta_set.Status.panelInfo;
                EPstatus_Storage.Content = ep_sta_set.Status.Storage;
                EPstatus_IPAddress.Content = ep_sta_set.Status.WiFiStatus.IPAddress;
                EPstatus_MacAddress.Content = ep_sta_set.Status.WiFiStatus.MacAddress;
                EPstatus_BT_DeviceName.Content = ep_sta_set.Status.BTStatus.DeviceName;
                EPstatus_BT_MacAddress.Content = ep_sta_set.Status.BTStatus.MacAddress;
                EPstatus_FW_version.Content = ep_sta_set.Status.FW_version;

                // Both extra app panels are collapsed first, so at most one of them becomes
                // visible in the branches below.
                EPsetting_prein_software.Visibility = Visibility.Collapsed;
                EPsetting_added_software.Visibility = Visibility.Collapsed;
                // Two known package strings map to fixed indices 0 and 1. Three listed package
                // strings select index 3 and show the preinstalled panel. Any other value,
                // including null, selects index 2 and shows the added-software panel. In the last
                // two cases the raw string is kept in added_app.
                if (ep_set.DefaultApp == "com.tpv.slideshow")
                {
                    EPsetting_DefaultApp.SelectedIndex = 0;
                }
                else if (ep_set.DefaultApp== "jp.co.sharp.visualsolutions.e_signage_player_001")
                {
                    EPsetting_DefaultApp.SelectedIndex = 1;
                }
                else if (ep_set.DefaultApp== "com.tpvsz.eink.launcher" || ep_set.DefaultApp == "com.android.settings" || ep_set.DefaultApp == "com.android.documentsui")
                {
                    EPsetting_prein_software.Visibility = Visibility.Visible;
                    EPsetting_DefaultApp.SelectedIndex = 3;
                    added_app = ep_set.DefaultApp;
                }
                else
                {
                    EPsetting_added_software.Visibility = Visibility.Visible;
                    EPsetting_DefaultApp.SelectedIndex = 2;
                    added_app = ep_set.DefaultApp;
                }

                // Only the exact string "on" turns the toggle on. Any other value, including null
                // or "On", leaves it off.
                if (ep_sta_set.WiFiSetting.NetworkEnable == "on")
                {
                    EPsetting_NetworkEnable.IsOn = true;
                }
                else
                {
                    EPsetting_NetworkEnable.IsOn = false;
                }
                // The raw Security value is written first, and the mapped display names below
                // replace it for the three known values. Any other value stays as it is in the
                // file.
                EPsetting_WiFiSSID.Text = ep_sta_set.WiFiSetting.SSID;
                EPsetting_WiFiSecurity.Text = ep_sta_set.WiFiSetting.Security;
                if (ep_sta_set.WiFiSetting.Security == "WPA") {
                  EPsetting_WiFiSecurity.Text = "WPA2-Personal";
                } else if (ep_set.WiFiSetting.Security == "nopass") {
                  EPsetting_WiFiSecurity.Text = "Enhanced Open";
                } else if (ep_set.WiFiSetting.Security == "WEP") {
                  EPsetting_WiFiSecurity.Text = "WEP";
                }
                // The stored Wi-Fi password is copied from the file into the password box.
                EPsetting_WiFiPW.Password = ep_sta_set.WiFiSetting.PW;
                // DHCP uses the opposite default: only the exact string "off" turns it off, so a
                // missing value leaves DHCP on.
                if (ep_sta_set.WiFiSetting.DHCP == "off")
                {
                    EPsetting_DHCP.IsOn = false;
                }
                else
                {
                    EPsetting_DHCP.IsOn = true;
                }
                EPsetting_IPAddress.Text = ep_sta_set.WiFiSetting.IPAddress;
                EPsetting_Gateway.Text = ep_sta_set.WiFiSetting.Gateway;
                EPsetting_SubnetMask.Text = ep_sta_set.WiFiSetting.SubnetMask;
                EPsetting_DNS.Text = ep_sta_set.WiFiSetting.DNS;

                if (ep_sta_set.BTSetting == "on")
                {
                    EPsetting_BT.IsOn = true;
                }
                else
                {
                    EPsetting_BT.IsOn = false;
                }

                // Index 0 is never selected here. An unknown or null language falls back to index
                // 1, the same as "en-US". Both "ja-JP" and "ja_JP" select index 2.
                switch (ep_sta_set.Language)
                {
                    case "en-US":
                        EPsetting_Language.SelectedIndex = 1;
                        break;
                    case "ja-JP":
                        EPsetting_Language.SelectedIndex = 2;
                        break;
                    case "ja_JP":
                      EPsetting_Language.SelectedIndex = 2;
                      break;
                    case "de-DE":
                        EPsetting_Language.SelectedIndex = 3;
                        break;
                    case "fr-FR":
                        EPsetting_Language.SelectedIndex = 4;
                        break;
                    case "es-ES":
                        EPsetting_Language.SelectedIndex = 5;
                        break;
                    default:
                        EPsetting_Language.SelectedIndex = 1;
                        break;
                }

                if (ep_sta_set.NetworkTime == "on")
                {
                    EPsetting_NetworkTime.IsOn = true;
                }
                else
                {
                    EPsetting_NetworkTime.IsOn = false;
                }

                EPsetting_Date.Text = ep_sta_set.Date;
                // DateTime.Parse throws on an empty or unreadable time. The outer catch then logs
                // the error and returns false, with the date and earlier fields already set.
                EPsetting_Time.SelectedDateTime = DateTime.Parse(ep_sta_set.Time);

                // Each CSV row needs at least four fields. A row such as "p,q,Area/City,r" becomes
                // "UTC pr (Area/City)", and the row for Asia/Tokyo uses field 1 in place of field
                // 3. The combo box is set to that text when field 2 equals the stored timezone.
                try
                {
                    using (StreamReader reader = new StreamReader(tmpRootDir + "Timezone.csv", Encoding.UTF8))
                    {
                        while (!reader.EndOfStream)
                        {
                            String[] linedata = reader.ReadLine().Split(',');
                            String timezone_combobox_text = "UTC " + linedata[0] + linedata[3] + " (" + linedata[2] + ")";
                            if (linedata[2] == "Asia/Tokyo")
                            {
                                timezone_combobox_text = "UTC " + linedata[0] + linedata[1] + " (" + linedata[2] + ")";
                            }
                            // Every row is checked and there is no break, so if several rows
                            // match, the last one wins. If none matches, SelectedItem is left
                            // unchanged.
                            if (ep_set.Timezone == linedata[2])
                            {
                                EPsetting_Timezone.SelectedItem = timezone_combobox_text;
                            }
                        }
                    }
                }
                catch
                {
                    // A missing file or a short row ends the loop here. Index 0 then replaces any
                    // match that was already found.
                    EPsetting_Timezone.SelectedIndex = 0;
                }

                // "off" selects 0 and "on" selects 1. Every other value, including null, selects
                // 2.
                if (ep_sta_set.TemperetureMode == "off")
                {
                    EPsetting_TemperetureMode.SelectedIndex = 0;
                } else if (ep_sta_set.TemperetureMode == "on") {
                    EPsetting_TemperetureMode.SelectedIndex = 1;
                } else {
                    EPsetting_TemperetureMode.SelectedIndex = 2;
                }

                if (ep_sta_set.KeyLockEnable == "on")
                {
                    EPsetting_KeyLockEnable.IsOn = true;
                }
                else
                {
                    EPsetting_KeyLockEnable.IsOn = false;
                }

                if (ep_sta_set.USBportProhibit == "on")
                {
                    EPsetting_USBportProhibit.IsOn = true;
                }
                else
                {
                    EPsetting_USBportProhibit.IsOn = false;
                }

                // Btn_WiFi_802_load is called last, after every other control has been filled, and
                // the method returns true only if it does not throw.
                Btn_WiFi_802_load();

                return true;
            }
            catch (System.Exception)
            {
                Log("GetStatus_SettingsData_fromFile - error : " + fileName);
                return false;
            }
        }
        #region Setting

        private void EP_Setting_appSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }


        /// <summary>
        /// Asks which source to read settings from and sends it to one of three loaders: a USB
        /// device, a live device (tag "ep") or a file picker. Any exception is swallowed, and
        /// cancelling the dialog does nothing.
        /// </summary>
        private void BtnEPSettings_get_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DeviceSelect dev_window = new DeviceSelect();
                dev_window.Owner = this;
                if (dev_window.ShowDialog() == true)
                {
                    Log("EPSettings_get : " + dev_window.selected_device);
                    switch (dev_window.selected_device)
                    {
                        case (int)device_type.USB:
                            // An empty string from CheckUSBdevice is treated as no USB device, and
                            // a message is shown in place of the load.
                            if (DeviceSelect.CheckUSBdevice() == "")
                            {
                                MsgDialog2 msgbox = new MsgDialog2();
                                msgbox.Owner = this;
                                msgbox.msgDialog2.Content = Resources["str_noUSB"];
                                msgbox.ShowDialog();
                            }
                            else
                            {
                                EP_setting_loadFromUSB();
                            }
                            break;
                        case (int)device_type.epDevice:
                            EPSettings_get("ep");
                            break;
                        case (int)device_type.folder:
                            EPsettings_load();
                            break;
                        default:
                            break;
                    }
                }
            }
            catch  { }
        }

        /// <summary>
        /// Writes GET_CURRENT_SETTINGS to Command.dat, zips it (with encryptKey when UseEncrypt is
        /// 1) and uploads it. It then starts two 2-second polls: settingsTimer for the settings files and
        /// resultTimer for Result_Command.txt. flag becomes settingsTimer.Tag and chooses which files Timer_Tick
        /// loads.
        /// </summary>
        private void EPSettings_get(string flag)
        {
            try
            {
                // The connected device name must contain "EP-". Otherwise the connection-error
                // dialog is shown and nothing is written.
                if (DeviceSelect.CheckEPdevice().Contains("EP-") == true)
                {
                    // Encryption defaults to off when the ini file is missing. A non-numeric
                    // UseEncrypt value makes int.Parse throw, and the catch below shows the
                    // connection error.
                    int useEncrypt = 0;
                    if (File.Exists(inifile) == true)
                    {
                        useEncrypt = int.Parse(GetValueString("SETTINGS", "UseEncrypt", inifile));
                    }
                    MsgDialog msgbox1 = new MsgDialog();
                    msgbox1.Owner = this;
                    msgbox1.msgDialog.Content = Resources["str_sendCommand"];
                    msgbox1.btn_OK.Content = Resources["str_send"];
                    if (msgbox1.ShowDialog().GetValueOrDefault())
                    {
                        // The command file sits under tmp\ConfigurationService\Operation next to
                        // the running executable, and that folder must already exist for the
                        // writer to open it.
                        string filePath = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), @"tmp\ConfigurationService\Operation\Command.dat");

                        using (StreamWriter sw = new StreamWriter(filePath, false, System.Text.Encoding.UTF8))
                        {
                            sw.WriteLine("GET_CURRENT_SETTINGS");
                        }

                        // In the encrypted path the key dialog must be confirmed before zipping,
                        // because Zip_fromFile uses the encryptKey field that the dialog is
                        // expected to set. Cancelling returns before anything is uploaded.
                        if (useEncrypt == 1)
                        {
                            EncryptControl_unzip msgbox = new EncryptControl_unzip();
                            msgbox.Owner = this;
                            if (msgbox.ShowDialog().GetValueOrDefault())
                            {
                                Zip_fromFile(filePath, "Command.zip", encryptKey);
                            }
                            else
                            {
                                return;
                            }
                        }
                        else
                        {
                            Zip_fromFile(filePath, "Command.zip", "");
                        }

                        // Earlier reply files are deleted on the device before the upload, so the
                        // polls below can only download replies written after this command.
                        EP_setting_delete("ConfigurationService\\Operation", "Settings_info.zip");
                        EP_setting_delete("ConfigurationService\\Operation", "Result_Command.txt");

                        if (EP_setting_upload("ConfigurationService\\Operation", "Command.zip"))
                        {
                            // Local copies from an earlier reply are removed so that
                            // GetStatus_SettingsFile and the loaders cannot read old data while
                            // the new reply is pending.
                            File.Delete(tmpOperationDir + "Settings_info.zip");
                            File.Delete(tmpOperationDir + "system_setting_info.dat");
                            File.Delete(tmpOperationDir + "e-Signage_setting_info.dat");

                            Log("Command send : GET_CURRENT_SETTINGS");

                            MsgDialog2 msgbox2 = new MsgDialog2();
                            msgbox2.Owner = this;
                            msgbox2.msgDialog2.Content = Resources["str_sendCompleted"];
                            // Polling starts only after the user confirms the send-completed
                            // dialog. If the dialog is closed without confirming, the command is
                            // sent but no reply is read.
                            if (msgbox2.ShowDialog().GetValueOrDefault())
                            {
                                // Removing the handler before adding it keeps exactly one
                                // subscription, so repeated requests do not make one tick run the
                                // handler twice.
                                resultTimer.Tick -= Timer_Tick_result;
                                resultTimer.Tick += Timer_Tick_result;
                                resultTimer.Interval = new TimeSpan(0, 0, 2);
                                // The tag "command" makes Timer_Tick_result read
                                // Result_Command.txt, while flag is passed on as the settingsTimer
                                // tag.
                                resultTimer.Tag = "command";
                                timercount = 0;
                                resultTimer.Start();

                                settingsTimer.Tick -= Timer_Tick;
                                settingsTimer.Tick += Timer_Tick;
                                settingsTimer.Interval = new TimeSpan(0, 0, 2);
                                settingsTimer.Tag = flag;
                                // timercount is shared by both timers and set to 0 before either
                                // starts, so both of their timeouts count from this request.
                                timercount = 0;
                                settingsTimer.Start();
                                pdlg.Owner = this;
                                pdlg.progressDialog.Content = Resources["str_waitReply"];
                                // The progress dialog stays open until a handler collapses it,
                                // either on a result code, on a load or on a timeout.
                                pdlg.Show();
                                pdlg.Visibility = Visibility.Visible;
                            }
                        }
                    }
                }
                else{
                    MsgDialog2 msgbox = new MsgDialog2();
                    msgbox.Owner = this;
                    msgbox.msgDialog2.Content = Resources["str_connectError"];
                    msgbox.ShowDialog();
                }
            }
            catch {
                  MsgDialog2 msgbox = new MsgDialog2();
                  msgbox.Owner = this;
                  msgbox.msgDialog2.Content = Resources["str_connectError"];
                  msgbox.ShowDialog();
            }
        }

        /// <summary>
        /// Polls every 2 seconds for Settings_info.zip. A GetStatus_SettingsFile result of 1 loads
        /// the files named by settingsTimer.Tag. A result of 2, or more than 10 counted ticks, ends with a
        /// failure message. Any other result waits for the next tick.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            try {
                // The download is tried again on every tick. Its return value is ignored, and
                // GetStatus_SettingsFile decides whether the archive is usable.
                EP_setting_download("ConfigurationService\\Operation", "Settings_info.zip");

                int getret = GetStatus_SettingsFile(tmpOperationDir + "Settings_info.zip");
                if (getret == 1)
                {
                    // The settingsTimer is stopped before anything that may throw. An exception further
                    // down is swallowed by the catch below, so it ends polling instead of
                    // repeating the load on every tick.
                    settingsTimer.Stop();
                    // The tag "status" satisfies both conditions, so it loads the system file here
                    // and then the e-Signage file in the block below.
                    if (settingsTimer.Tag.ToString() == "ep" || settingsTimer.Tag.ToString() == "status")
                    {
                        if (GetStatus_SettingsData_fromFile(tmpOperationDir + "system_setting_info.dat"))
                        {
                            settingsTimer.Stop();
                            pdlg.Visibility = Visibility.Collapsed;
                            MsgDialog2 msgbox = new MsgDialog2();
                            msgbox.Owner = this;
                            msgbox.msgDialog2.Content = Resources["str_EPstatusCompleted"];
                            msgbox.ShowDialog();
                        }
                        else
                        {
                            settingsTimer.Stop();
                            // The failure text depends on UseEncrypt. With encryption on, a fixed
                            // literal message is shown in place of the resource string.
                            int useEncrypt = int.Parse(GetValueString("SETTINGS", "UseEncrypt", inifile));
                            pdlg.Visibility = Visibility.Collapsed;
                            MsgDialog2 msgbox = new MsgDialog2();
                            msgbox.Owner = this;
                            if (useEncrypt == 0)
                            {
                                msgbox.msgDialog2.Content = Resources["str_EPstatusFailed"];
                            }
                            else {
                                msgbox.msgDialog2.Content = "読み込みできません。暗号キーが正しいことを確認してください。";
                            }
                            msgbox.ShowDialog();
                        }
                    }
                    
                    // The progress dialog is hidden before the e-Signage load, so it is gone even
                    // if GetESsettingsData_fromFile throws.
                    if (settingsTimer.Tag.ToString() == "es" || settingsTimer.Tag.ToString() == "status")
                    {
                        pdlg.Visibility = Visibility.Collapsed;
                        if (GetESsettingsData_fromFile(tmpOperationDir + "e-Signage_setting_info.dat"))
                        {
                            settingsTimer.Stop();
                            MsgDialog2 msgbox = new MsgDialog2();
                            msgbox.Owner = this;
                            msgbox.msgDialog2.Content = Resources["str_ESstatusCompleted"];
                            msgbox.ShowDialog();
                        }
                        else
                        {
                            settingsTimer.Stop();
                            MsgDialog2 msgbox = new MsgDialog2();
                            msgbox.Owner = this;
                            msgbox.msgDialog2.Content = Resources["str_ESstatusFailed"];
                            msgbox.ShowDialog();
                        }
                    }
                }
                else if (getret == 2 || timercount > 10)
                {
                    settingsTimer.Stop();
                    int useEncrypt = int.Parse(GetValueString("SETTINGS", "UseEncrypt", inifile));
                    pdlg.Visibility = Visibility.Collapsed;
                    MsgDialog2 msgbox = new MsgDialog2();
                    msgbox.Owner = this;
                    if (useEncrypt == 0)
                    {
                        msgbox.msgDialog2.Content = Resources["str_EPstatusFailed"];
                    }
                    else {
                        msgbox.msgDialog2.Content = Resources["str_EPstatusFailed2"];
                    }
                    msgbox.ShowDialog();
                }

                // The count also advances on the tick that stopped the settingsTimer. It is reset only
                // when a new request starts.
                timercount++;

            }
            catch { }
        }
        /// <summary>
        /// Reads the one-line result file chosen by resultTimer.Tag ("ep", "status", "es",
        /// "command" or "image") and reports its code. The codes are tested in the order -1, -2, -3
        /// and then 0, so a line that holds a negative code and also a 0 counts as a failure.
        /// </summary>
        private void Timer_Tick_result(object sender, EventArgs e)
        {
            try
            {
                // A null Tag leaves type empty, so no branch runs and only the timeout check below
                // can stop the timer.
                String type = "";
                try
                {
                    type = resultTimer.Tag.ToString();
                }
                catch { }

                try
                {
                    if (type == "ep" || type == "status")
                    {
                        if (EP_setting_download("ConfigurationService\\Operation", "Result_Configuration_system_setting.txt"))
                        {
                            // resultTimer stops as soon as the file downloads, so each result is read
                            // only once. A line matching none of the codes ends polling without a
                            // message.
                            resultTimer.Stop();
                            StreamReader sr = new StreamReader(tmpOperationDir + "Result_Configuration_system_setting.txt", Encoding.GetEncoding("UTF-8"));
                            // An empty file gives a null line. Contains then throws, and the catch
                            // swallows it after resultTimer has already stopped, so no message is
                            // shown.
                            string line = sr.ReadLine();
                            sr.Close();

                            if (line.Contains("-1"))
                            {
                                // A failure code also stops the settings poll and hides the
                                // progress dialog. On success settingsTimer keeps running, so Timer_Tick
                                // can still load the settings.
                                settingsTimer.Stop();
                                pdlg.Visibility = Visibility.Collapsed;
                                MsgDialog2 msgbox = new MsgDialog2();
                                msgbox.Owner = this;
                                msgbox.msgDialog2.Content = "Fail (-1) - Configuration System setting";
                                msgbox.ShowDialog();
                                Log("Fail (-1) - Confiuration_System_setting");
                            }
                            else if (line.Contains("-2"))
                            {
                                settingsTimer.Stop();
                                pdlg.Visibility = Visibility.Collapsed;
                                MsgDialog2 msgbox = new MsgDialog2();
                                msgbox.Owner = this;
                                msgbox.msgDialog2.Content = "Fail (-2) - Encryption key mismatch";
                                msgbox.ShowDialog();
                                Log("Fail (-2) - Encryption key mismatch - Configuration_System_setting");

                            }
                            else if (line.Contains("-3"))
                            {
                                settingsTimer.Stop();
                                pdlg.Visibility = Visibility.Collapsed;
                                MsgDialog2 msgbox = new MsgDialog2();
                                msgbox.Owner = this;
                                msgbox.msgDialog2.Content = "Fail (-3) - Encryption activation status mismatch";
                                msgbox.ShowDialog();
                                Log("Fail (-3) - Encryption activation status mismatch - Configuration_System_setting");
                            }
                            else if (line.Contains("0"))
                            {
                                MsgDialog2 msgbox = new MsgDialog2();
                                msgbox.Owner = this;
                                msgbox.msgDialog2.Content = "Success - Confiuration System setting";
                                Log("Success - Configuration_System_setting");
                            }
                        }
                    }

                    if (type == "es")
                    {
                        // The "es" branch follows the same steps as the system-setting branch
                        // above, using the e-Signage result file.
                        if (EP_setting_download("ConfigurationService\\Operation", "Result_Configuration_e-Signage_setting.txt"))
                        {
                            resultTimer.Stop();
                            StreamReader sr = new StreamReader(tmpOperationDir + "Result_Configuration_e-Signage_setting.txt", Encoding.GetEncoding("UTF-8"));
                            string line = sr.ReadLine();
                            sr.Close();

                            if (line.Contains("-1"))
                            {
                                
                                settingsTimer.Stop();
                                pdlg.Visibility = Visibility.Collapsed;
                                MsgDialog2 msgbox = new MsgDialog2();
                                msgbox.Owner = this;
                                msgbox.msgDialog2.Content = "Fail (-1) - Configuration e-Signage setting";
                                msgbox.ShowDialog();
                                Log("Fail (-1) - Confiuration_e-Signage_setting");
                            }
                            else if (line.Contains("-2"))
                            {
                                settingsTimer.Stop();
                                pdlg.Visibility = Visibility.Collapsed;
                                MsgDialog2 msgbox = new MsgDialog2();
                                msgbox.Owner = this;
                                msgbox.msgDialog2.Content = "Fail (-2) - Encryption key mismatch";
                                msgbox.ShowDialog();
                                Log("Fail (-2) - Encryption ley mismatch - Configuration e-Signage setting");

                            }
                            else if (line.Contains("-3"))
                            {
                                settingsTimer.Stop();
                                pdlg.Visibility = Visibility.Collapsed;
                                MsgDialog2 msgbox = new MsgDialog2();
                                msgbox.Owner = this;
                                msgbox.msgDialog2.Content = "Fail (-3) - Encryption activation status mismatch";
                                msgbox.ShowDialog();
                                Log("Fail (-3) - Encryption activation status mismatch - Configuration e-Signage setting");
                            }
                            else if (line.Contains("0"))
                            {
                                MsgDialog2 msgbox = new MsgDialog2();
                                msgbox.Owner = this;
                                msgbox.msgDialog2.Content = "Success - Confiuration e-Signage setting";
                                Log("Success - Configuration_e-Signage_setting");
                            }
                        }
                    }

                    if (type == "command")
                    {
                        // Unlike the other branches, an exception while reading the command result
                        // is handled here. It stops resultTimer and writes a log line.
                        try
                        {
                            if (EP_setting_download("ConfigurationService\\Operation", "Result_Command.txt"))
                            {
                                resultTimer.Stop();
                                StreamReader sr = new StreamReader(tmpOperationDir + "Result_Command.txt", Encoding.GetEncoding("UTF-8"));
                                string line = sr.ReadLine();
                                sr.Close();

                                if (line.Contains("-1"))
                                {
                                    settingsTimer.Stop();
                                    pdlg.Visibility = Visibility.Collapsed;
                                    MsgDialog2 msgbox = new MsgDialog2();
                                    msgbox.Owner = this;
                                    msgbox.msgDialog2.Content = "Fail (-1) - Command";
                                    msgbox.ShowDialog();
                                    Log("Fail (-1) - Command");

                                }
                                else if (line.Contains("-2"))
                                {
                                    settingsTimer.Stop();
                                    pdlg.Visibility = Visibility.Collapsed;
                                    MsgDialog2 msgbox = new MsgDialog2();
                                    msgbox.Owner = this;
                                    msgbox.msgDialog2.Content = "Fail (-2) - Encryption key mismatch";
                                    msgbox.ShowDialog();
                                    Log("Fail (-2) - Encryption ley mismatch - Command");

                                }
                                else if (line.Contains("-3"))
                                {
                                    settingsTimer.Stop();
                                    pdlg.Visibility = Visibility.Collapsed;
                                    MsgDialog2 msgbox = new MsgDialog2();
                                    msgbox.Owner = this;
                                    msgbox.msgDialog2.Content = "Fail (-3) - Encryption activation status mismatch";
                                    msgbox.ShowDialog();
                                    Log("Fail (-3) - Encryption activation status mismatch - Command");
                                }
                                else if (line.Contains("0"))
                                {
                                    MsgDialog2 msgbox = new MsgDialog2();
                                    msgbox.Owner = this;
                                    msgbox.msgDialog2.Content = "Success - Command";
                                    Log("Success - Command");
                                }
                            }
                        }
                        catch
                        {
                            resultTimer.Stop();
                            Log("Fail (0) - Error - Command");
                        }
                    }

                    if (type == "image")
                    {
                        if (EP_setting_download("ConfigurationService\\Operation", "Result_image_test.txt"))
                        {
                            resultTimer.Stop();
                            StreamReader sr = new StreamReader(tmpOperationDir + "Result_image_test.txt", Encoding.GetEncoding("UTF-8"));
                            string line = sr.ReadLine();
                            sr.Close();
                            // Only "0" is tested here. Every other line, including one without a
                            // code, is treated as failure and stops settingsTimer.
                            if (line.Contains("0"))
                            {
                                MsgDialog2 msgbox = new MsgDialog2();
                                msgbox.Owner = this;
                                msgbox.msgDialog2.Content = "Success - image test";
                                Log("Success - image test");
                            }
                            else {
                                settingsTimer.Stop();
                                pdlg.Visibility = Visibility.Collapsed;
                                MsgDialog2 msgbox = new MsgDialog2();
                                msgbox.Owner = this;
                                msgbox.msgDialog2.Content = "Fail (-1) - image test";
                                msgbox.ShowDialog();
                                Log("Fail (-1) - image test");
                            }
                        }
                    }
                }
                catch { }
                // The timeout stops only resultTimer; settingsTimer runs on until its own limit.
                if (timercount > 10)
                {
                    resultTimer.Stop();
                    MsgDialog2 msgbox = new MsgDialog2();
                    msgbox.Owner = this;
                    msgbox.msgDialog2.Content = "Cannot read Command Result (Timeout)";
                    msgbox.ShowDialog();
                }
                // The increment is skipped only if an exception escapes to the outer catch, for
                // example from a dialog.
                timercount++;
            }
            catch { }

        }

        /// <summary>
        /// Same polling pattern as Timer_Tick_result, but for passwordTimer, reading Result_Password.txt
        /// when Tag is "password". It shares timercount with the other handlers.
        /// </summary>
        private void Timer_Tick_password(object sender, EventArgs e)
        {
            try
            {
                String type = "";
                try
                {
                    // A null Tag leaves type empty. The file is then never read, and only the
                    // timeout stops passwordTimer.
                    type = passwordTimer.Tag.ToString();
                }
                catch { }

                try
                {
                    if (type == "password")
                    {
                        if (EP_setting_download("ConfigurationService\\Operation", "Result_Password.txt"))
                        {
                            // passwordTimer stops before the file is read, so a reply is handled
                            // only once. A failure code also stops settingsTimer and hides the
                            // progress dialog.
                            passwordTimer.Stop();
                            StreamReader sr = new StreamReader(tmpOperationDir + "Result_Password.txt", Encoding.GetEncoding("UTF-8"));
                            string line = sr.ReadLine();
                            sr.Close();
                            if (line.Contains("-1"))
                            {
                                settingsTimer.Stop();
                                pdlg.Visibility = Visibility.Collapsed;
                                MsgDialog2 msgbox = new MsgDialog2();
                                msgbox.Owner = this;
                                msgbox.msgDialog2.Content = "Fail (-1) - Password";
                                msgbox.ShowDialog();
                                Log("Fail (-1) - Password");
                            }
                            else if (line.Contains("-2"))
                            {
                                settingsTimer.Stop();
                                pdlg.Visibility = Visibility.Collapsed;
                                MsgDialog2 msgbox = new MsgDialog2();
                                msgbox.Owner = this;
                                msgbox.msgDialog2.Content = "Fail (-2) - Encryption key mismatch";
                                msgbox.ShowDialog();
                                Log("Fail (-2) - Encryption activation status mismatch - Password");
                            }
                            else if (line.Contains("-3"))
                            {
                                settingsTimer.Stop();
                                pdlg.Visibility = Visibility.Collapsed;
                                MsgDialog2 msgbox = new MsgDialog2();
                                msgbox.Owner = this;
                                msgbox.msgDialog2.Content = "Fail (-3) - Encryption activation status mismatch";
                                msgbox.ShowDialog();
                                Log("Fail (-3) - Encryption activation status mismatch - Password");
                            }
                            else if (line.Contains("0"))
                            {
                                MsgDialog2 msgbox = new MsgDialog2();
                                msgbox.Owner = this;
                                msgbox.msgDialog2.Content = "Success - Password";
                                Log("Success - Password");
                            }
                        }
                    }
                }
                catch { }
                // passwordTimer has no reset of timercount in the code shown here, so its timeout
                // depends on whatever value the other handlers left behind.
                if (timercount > 10)
                {
                    passwordTimer.Stop();
                    MsgDialog2 msgbox = new MsgDialog2();
                    msgbox.Owner = this;
                    msgbox.msgDialog2.Content = "Cannot read Command Result (Timeout)";
                    msgbox.ShowDialog();
                }
                timercount++;
            }
            catch { }

        }

        /// <summary>
        /// Lets the user pick a settings file, loads it with GetSettingsData_fromFile and returns
        /// the chosen path on success. Cancelling, a failed load or an exception returns null.
        /// </summary>
        private string EPsettings_load()
        {
            // The key is cleared before a file is chosen, so the load does not start with a key
            // left from an earlier operation.
            encryptKey = "";
            try
            {
                Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
                // The first filter matches the plain .dat name and zip files whose names start
                // with the same base name. The second filter shows all files.
                openFileDialog.Filter = "Setting file |Configuration_system_setting.dat;Configuration_system_setting*.zip|All files (*.*)|*.*";
                openFileDialog.Title = "ファイルを選択 (Select file.)";
                if (openFileDialog.ShowDialog() == true)
                {
                    // The path box shows the selected file even when the load then fails.
                    // EPsetting_path is updated only on success.
                    EP_setting_path.Text = System.IO.Path.GetFullPath(openFileDialog.FileName);
                    EP_setting_path.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Black);
                    if (GetSettingsData_fromFile(openFileDialog.FileName))
                    {
                        MsgDialog2 msgbox = new MsgDialog2();
                        msgbox.Owner = this;
                        msgbox.msgDialog2.Content = Resources["str_load_completed"];
                        msgbox.ShowDialog();
                        
                        EPsetting_path = EP_setting_path.Text;
                        return openFileDialog.FileName;
                    }
                    else
                    {
                        MsgDialog2 msgbox = new MsgDialog2();
                        msgbox.Owner = this;
                        msgbox.msgDialog2.Content = Resources["str_load_failed"];
                        msgbox.ShowDialog();
                    }
                }
            }
            catch (System.Exception)
            {

            }
            return null;
        }

        /// <summary>
        /// Resets the form: empties tmpOperationDir, loads the default settings file from tmpRootDir, and
        /// disables the network fields when networking is off.
        /// </summary>
        private void EPsettings_clear()
        {
            try
            {
                try {
                    // Only the files directly in tmpOperationDir are deleted, not its subfolders.
                    // The first file that cannot be deleted ends the loop, and the error is
                    // ignored.
                    DirectoryInfo dir = new DirectoryInfo(tmpOperationDir);
                    foreach (FileInfo file in dir.EnumerateFiles())
                    {
                        file.Delete();
                    }
                }
                catch { }

                string defaultfile = tmpRootDir + "\\Configuration_system_setting_default.dat";
                // Its return value is ignored, so a missing default file leaves the controls as
                // they were, while the path box is still reset below.
                GetSettingsData_fromFile(defaultfile);

                // With networking off in the defaults, the Wi-Fi fields are disabled, network time
                // is forced off, and the 802 section is switched off and collapsed, so the form
                // shows no network options.
                if (!EPsetting_NetworkEnable.IsOn)
                {
                    EPsetting_WiFiSSID.IsEnabled = false;
                    EPsetting_WiFiSecurity.IsEnabled = false;
                    EPsetting_WiFiPW.IsEnabled = false;
                    EPsetting_DHCP.IsEnabled = false;
                    EPsetting_NetworkTime.IsOn=false;
                    EPsetting_NetworkTime.IsEnabled = false;
                    EPsetting_WiFi_802_Enable.IsOn=false;
                    EPsetting_WiFi_802_items.Visibility = Visibility.Collapsed;
                }
                // The path box is reset to the no-file placeholder in grey, matching its
                // appearance before any file is loaded.
                EP_setting_path.Text = (string)Resources["str_noSettingFile"];
                EP_setting_path.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Gray);
            }
            catch { }
        }
       
        #endregion
    }
}
