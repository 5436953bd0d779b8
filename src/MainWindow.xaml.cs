/*
 * Moves display-terminal settings between the shared ep_ESset object and this window's controls,
 * and reads and writes them as a settings file. Every load goes through
 * GetESsettingsData_fromFile, whether the file comes from a USB drive, a file dialog or the
 * bundled default used for reset. A .zip is unzipped by trying no password first, then the current
 * encryptKey, and then a password dialog. Saving checks the fields that the chosen delivery method
 * needs, copies every control back into ep_ESset and serializes it with JsonCreator. The result
 * goes to USB, to a device by upload with timers that watch for a result, or to a chosen folder,
 * and it is zipped with or without encryptKey according to the UseEncrypt ini value. Stored
 * passwords pass through Encrypt and Decrypt, and the delivery-method combo box decides which FTP,
 * HTTP and proxy controls are enabled.
 */
using Ionic.Zip;
using MahApps.Metro.Controls;
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace epSettingApp
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : MetroWindow
    {
        /// <summary>
        /// Returns true only when the file exists and every value reaches its control. A missing
        /// file returns false with no message. Any exception, such as a non-numeric index or an
        /// unparsable reboot time, is logged and also gives false, and the controls filled before
        /// the failure keep their new values.
        /// </summary>
        public bool GetESsettingsData_fromFile(string fileName)
        {
            try
            {
                if (File.Exists(fileName))
                {
                    // This is a substring test on the whole path, not an extension check, so any
                    // path containing ".zip" takes this branch.
                    if (fileName.Contains(".zip"))
                    {
                        // Unzip_toFile returns the folder it extracted to, and the fixed .dat name
                        // is appended to it. If this attempt throws, the next one uses encryptKey,
                        // and after that the user is asked for a password.
                        try
                        {
                            fileName = Unzip_toFile(fileName, "") + "\\Configuration_e-Signage_setting.dat";
                        }
                        catch
                        {
                            try
                            {
                                fileName = Unzip_toFile(fileName, encryptKey) + "\\Configuration_e-Signage_setting.dat";
                            }
                            catch
                            {
                                // If the user does not confirm this dialog, fileName still names
                                // the .zip and is handed to the parser unchanged. If the confirmed
                                // password also fails, the exception reaches the outer catch and
                                // the method returns false.
                                var dlg = new EncryptControl_unzip();
                                dlg.Owner = this;
                                if (dlg.ShowDialog() == true)
                                {
                                    fileName = Unzip_toFile(fileName, encryptKey) + "\\Configuration_e-Signage_setting.dat";
                                }
                            }
                        }
                    }
                    else if (fileName.Contains(".dat") == false)
                    {
                        // A file that is neither .zip nor .dat gets a "select a file" message and
                        // false, before anything is parsed.
                        var dlg = new MsgDialog2();
                        dlg.Owner = this;
                        dlg.msgDialog2.Content = Resources["str_selectFile"];
                        dlg.ShowDialog();
                        return false;
                    }
                    

                    JsonCreator json = new JsonCreator();
                    // Names containing "_default" use Parse_ES and all other files use Parse_ES2.
                    // The lines below read the parsed values back from element 0 of each ep_ESset
                    // list.
                    if( fileName.Contains("_default"))
                    {
                        json.Parse_ES(fileName);
                    }
                    else
                    {
                        json.Parse_ES2(fileName);
                    }
                    

                    // save_dir "1" selects index 1, and any other value, including an empty one,
                    // selects index 0.
                    ESsetting_ContentStorage.SelectedIndex = ep_ESset.panelinfo_9[0].save_dir == "1" ? 1 : 0;
                    // Only the exact string "1" turns the switch on, so "0", "" and any other text
                    // all leave it off.
                    if(ep_ESset.settingterminal_9[0].setterminal_auto_start == "1")
                    {
                        ESsetting_launch.IsOn = true;
                    }
                    else
                    {
                        ESsetting_launch.IsOn = false;
                    }
                    ESsetting_panelName.Text = ep_ESset.panelinfo_9[0].panel_name;
                    ESsetting_groupName.Text = ep_ESset.panelinfo_9[0].group_name;
                    ESsetting_comment1.Text = ep_ESset.panelinfo_9[0].comment1;
                    ESsetting_comment2.Text = ep_ESset.panelinfo_9[0].comment2;
                    ESsetting_comment3.Text = ep_ESset.panelinfo_9[0].comment3;
                    // deliv_mode is used directly as the combo index, so "2" selects the HTTP
                    // entry. A non-numeric value throws, which makes the whole load return false.
                    ESsetting_deliveryMethod.SelectedIndex = Convert.ToInt32(ep_ESset.panelinfo_9[0].deliv_mode);

                    ESsetting_FTP_port.Text = ep_ESset.ftpserver_9[0].port_no;
                    ESsetting_FTP_user.Text = ep_ESset.ftpserver_9[0].user;
                    // A stored password is decrypted for display. If Decrypt throws, for example
                    // on text that is not Base64, the stored text is shown as it is, so files
                    // holding plain passwords still load.
                    try { ESsetting_FTP_pw.Password = Decrypt(ep_ESset.ftpserver_9[0].pass); } catch { ESsetting_FTP_pw.Password = ep_ESset.ftpserver_9[0].pass; }
                    ESsetting_HTTP_host.Text = ep_ESset.httpserver_9[0].host_name;
                    ESsetting_HTTP_port.Text = ep_ESset.httpserver_9[0].port_no;
                    ESsetting_HTTP_user.Text = ep_ESset.httpserver_9[0].user;
                    try { ESsetting_HTTP_pw.Password = Decrypt(ep_ESset.httpserver_9[0].pass); } catch { ESsetting_HTTP_pw.Password = ep_ESset.httpserver_9[0].pass; }

                    // The mapping is inverted: "1" switches the control off and any other value
                    // switches it on. The save handler writes !IsOn, so a value survives a load
                    // followed by a save. For example, "1" loads as off and is saved back as
                    // Convert.ToInt32(true), which is "1".
                    if (ep_ESset.httpclient_9[0].poll_lowmode_enable == "1")
                    {
                        ESsetting_HTTPmode.IsOn = false;
                    }
                    else
                    {
                        ESsetting_HTTPmode.IsOn = true;
                    }
                    // Same inverted mapping as the HTTP mode: "1" means the switch is off.
                    if (ep_ESset.httpclient_9[0].poll_adjclock_enable == "1")
                    {
                        ESsetting_clockAdjust.IsOn = false;
                    }
                    else
                    {
                        ESsetting_clockAdjust.IsOn = true;
                    }

                    ESsetting_groupID.Text = ep_ESset.panelinfo_9[0].tenant_id;
                    ESsetting_playerID.Text = ep_ESset.panelinfo_9[0].viewer_id;
                    ESsetting_proxy_host.Text = ep_ESset.proxyserver_9[0].host_name;
                    ESsetting_proxy_port.Text = ep_ESset.proxyserver_9[0].port_no;
                    ESsetting_proxy_user.Text = ep_ESset.proxyserver_9[0].user;
                    // The proxy password gets the same decrypt-or-raw fallback as the FTP and HTTP
                    // passwords.
                    try { ESsetting_proxy_pw.Password = Decrypt(ep_ESset.proxyserver_9[0].pass); } catch { ESsetting_proxy_pw.Password = ep_ESset.proxyserver_9[0].pass; }

                    // Inverted mapping again. A monitor-reboot value of "1" shows the reboot
                    // switch as off.
                    if (ep_ESset.settingterminal_9[0].setterminal_monitor_reboot == "1")
                    {
                        ESsetting_reboot.IsOn = false;
                    }
                    else
                    {
                        ESsetting_reboot.IsOn = true;
                    }
                    // DateTime.Parse uses the current culture. The save handler writes the time in
                    // en-GB short form such as "03:00", which parses to that time on today's date.
                    // An empty or malformed value throws, and the method returns false.
                    ESsetting_rebootTime.SelectedDateTime = DateTime.Parse(ep_ESset.settingterminal_9[0].setterminal_monitor_reboot_time);
                    // Rotation is stored as the combo index, so "0" selects the first entry.
                    ESsetting_rotation.SelectedIndex = Convert.ToInt32(ep_ESset.settingterminal_9[0].setterminal_display_rotation);

                    ESsetting_USB_dialogTime.Text = ep_ESset.panelinfo_9[0].usb_dialog_display;

                    return true;
                }
            }
            catch (Exception)
            {
                // The failure is logged, and the path in the message may already point at the
                // extracted .dat instead of the original .zip.
                Log("GetESettingsData_fromFile - error : " + fileName);
                return false;

            }

            return false;
        }

        /// <summary>
        /// Checks the fields the selected delivery method needs, copies every control into
        /// ep_ESset, serializes it once, and writes it to the destination picked in DeviceSelect.
        /// Any exception along the way ends in one generic error dialog.
        /// </summary>
        private void BtnSaveESsetting2_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Index 1 (FTP) needs user, password and port. Index 2 (HTTP) needs user,
                // password, host, port and a player ID. Index 0 needs nothing. Each check returns
                // before any field is written, so a failed check leaves ep_ESset untouched.
                if (ESsetting_deliveryMethod.SelectedIndex == 1)
                {
                    if(ESsetting_FTP_user.Text.Length == 0 || ESsetting_FTP_pw.Password.Length == 0 || ESsetting_FTP_port.Text.Length == 0)
                    {
                        var dlg = new MsgDialog2();
                        dlg.Owner = this;
                        dlg.msgDialog2.Margin = new Thickness(0,25,0,0);
                        dlg.msgDialog2.Content = Resources["str_ES_FTP_no_password"];
                        dlg.ShowDialog();
                        return;
                    }
                }
                else if (ESsetting_deliveryMethod.SelectedIndex == 2)
                {
                    if (ESsetting_HTTP_user.Text.Length == 0 || ESsetting_HTTP_pw.Password.Length == 0 || ESsetting_HTTP_host.Text.Length == 0 || ESsetting_HTTP_port.Text.Length == 0)
                    {
                        var dlg = new MsgDialog2();
                        dlg.Owner = this;
                        dlg.msgDialog2.Margin = new Thickness(0, 25, 0, 0);
                        dlg.msgDialog2.Content = Resources["str_ES_HTTP_no_password"];
                        dlg.ShowDialog();
                        return;
                    }
                    if (ESsetting_playerID.Text.Length == 0)
                    {
                        var dlg = new MsgDialog2();
                        dlg.Owner = this;
                        dlg.msgDialog2.Margin = new Thickness(0, 25, 0, 0);
                        dlg.msgDialog2.Content = Resources["str_ES_HTTP_no_ID"];
                        dlg.ShowDialog();
                        return;
                    }
                }

                // From here on ep_ESset is overwritten in memory. The edits stay even if the user
                // later cancels the destination dialog or the write fails.
                ep_ESset.panelinfo_9[0].save_dir = ESsetting_ContentStorage.SelectedIndex.ToString();
                // Convert.ToInt32 on a bool gives 1 or 0, so the stored flag is "1" or "0".
                ep_ESset.settingterminal_9[0].setterminal_auto_start = Convert.ToInt32(ESsetting_launch.IsOn).ToString();


                ep_ESset.panelinfo_9[0].panel_name = ESsetting_panelName.Text;
                ep_ESset.panelinfo_9[0].group_name = ESsetting_groupName.Text;
                ep_ESset.panelinfo_9[0].comment1 = ESsetting_comment1.Text;
                ep_ESset.panelinfo_9[0].comment2 = ESsetting_comment2.Text;
                ep_ESset.panelinfo_9[0].comment3 = ESsetting_comment3.Text;
                ep_ESset.panelinfo_9[0].deliv_mode = ESsetting_deliveryMethod.SelectedIndex.ToString();

                ep_ESset.ftpserver_9[0].port_no = ESsetting_FTP_port.Text;
                ep_ESset.ftpserver_9[0].user = ESsetting_FTP_user.Text;
                // All three passwords are encrypted whatever the delivery method is. Encrypt
                // returns "" for an empty password, so an empty field is stored as an empty
                // string.
                ep_ESset.ftpserver_9[0].pass = Encrypt(ESsetting_FTP_pw.Password);
                ep_ESset.httpserver_9[0].host_name = ESsetting_HTTP_host.Text;
                ep_ESset.httpserver_9[0].port_no = ESsetting_HTTP_port.Text;
                ep_ESset.httpserver_9[0].user = ESsetting_HTTP_user.Text;
                ep_ESset.httpserver_9[0].pass = Encrypt(ESsetting_HTTP_pw.Password);

                // The negation matches the inverted mapping used on load. A switch that is on is
                // stored as "0".
                ep_ESset.httpclient_9[0].poll_lowmode_enable = Convert.ToInt32(!ESsetting_HTTPmode.IsOn).ToString();
                ep_ESset.httpclient_9[0].poll_adjclock_enable = Convert.ToInt32(!ESsetting_clockAdjust.IsOn).ToString();

                ep_ESset.panelinfo_9[0].tenant_id = ESsetting_groupID.Text;
                ep_ESset.panelinfo_9[0].viewer_id = ESsetting_playerID.Text;

                ep_ESset.proxyserver_9[0].host_name = ESsetting_proxy_host.Text;
                ep_ESset.proxyserver_9[0].port_no = ESsetting_proxy_port.Text;
                ep_ESset.proxyserver_9[0].user = ESsetting_proxy_user.Text;
                ep_ESset.proxyserver_9[0].pass = Encrypt(ESsetting_proxy_pw.Password);


                // Same negation as the other inverted switches: reboot on is stored as "0".
                ep_ESset.settingterminal_9[0].setterminal_monitor_reboot = Convert.ToInt32(!ESsetting_reboot.IsOn).ToString();

                // en-GB short time is the 24-hour "HH:mm" form, so 3:30 PM is stored as "15:30"
                // whatever the machine culture is. If no time is selected, .Value throws and the
                // generic error dialog appears.
                System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo("en-GB");
                string rbTime = ESsetting_rebootTime.SelectedDateTime.Value.ToString("t", ci);
                ep_ESset.settingterminal_9[0].setterminal_monitor_reboot_time = rbTime;

                ep_ESset.panelinfo_9[0].usb_dialog_display = ESsetting_USB_dialogTime.Text;

                ep_ESset.settingterminal_9[0].setterminal_display_rotation = ESsetting_rotation.SelectedIndex.ToString();


                // tmpJson is used by the device and folder branches. The USB branch serializes
                // ep_ESset again inside EP_ESsetting_saveToUSB.
                JsonCreator json = new JsonCreator();
                string tmpJson = json.Create(ep_ESset);

                var deviceSelect = new DeviceSelect();
                deviceSelect.Owner = this;
                // USB is preselected in the destination dialog.
                deviceSelect.selected_device = (int)device_type.USB;
                if(deviceSelect.ShowDialog() == true)
                {
                    // Encryption stays off (0) unless the ini file exists. If it exists and
                    // UseEncrypt is not an integer, int.Parse throws and the generic error dialog
                    // is shown.
                    int encFlag = 0;
                    if (File.Exists(inifile))
                    {
                        encFlag = int.Parse(GetValueString("SETTINGS", "UseEncrypt", inifile));
                    }
                    
                    switch (deviceSelect.selected_device)
                    {
                        case (int)device_type.USB:
                            // An empty string from CheckUSBdevice is treated as "no USB drive".
                            if (DeviceSelect.CheckUSBdevice() != "")
                            {
                                // With encryption on, nothing is written unless the EncryptControl
                                // dialog is confirmed. After confirmation, the save uses the
                                // current encryptKey.
                                if(encFlag == 1)
                                {
                                    var encdialog = new EncryptControl();
                                    encdialog.Owner = this;
                                    if (encdialog.ShowDialog() == true)
                                    {
                                        EP_ESsetting_saveToUSB("ConfigurationService\\Operation", "Configuration_e-Signage_setting.dat", true);
                                    }
                                }
                                else
                                {
                                    EP_ESsetting_saveToUSB("ConfigurationService\\Operation", "Configuration_e-Signage_setting.dat", false);
                                }                                
                            }
                            else
                            {
                                var dlg = new MsgDialog2();
                                dlg.Owner = this;
                                dlg.msgDialog2.Content = Resources["str_noUSB"];
                                dlg.ShowDialog();
                            }
                            break;
                        case (int)device_type.epDevice:
                            // The device counts as connected only when CheckEPdevice returns text
                            // containing "EP-".
                            if (DeviceSelect.CheckEPdevice().Contains("EP-") == true)
                            {
                                // The .dat is written to tmpOperationDir and then zipped. After a
                                // successful zip it is deleted, so only the zip is uploaded.
                                json.Output(tmpJson, tmpOperationDir + "Configuration_e-Signage_setting.dat", false);

                                if(encFlag == 1)
                                {
                                    var encdialog = new EncryptControl();
                                    encdialog.Owner = this;
                                    if (encdialog.ShowDialog() == true)
                                    {
                                        // If Zip_fromFile returns false, nothing is uploaded and
                                        // no message is shown here.
                                        if (Zip_fromFile(tmpOperationDir + "Configuration_e-Signage_setting.dat", "Configuration_e-Signage_setting.zip", encryptKey) == true)
                                        {
                                            File.Delete(tmpOperationDir + "Configuration_e-Signage_setting.dat");
                                            // The previous result file on the device is removed
                                            // before the new upload, so no old result is left
                                            // beside it.
                                            EP_setting_delete("ConfigurationService\\Operation", "Result_Configuration_e-Signage_setting.txt");

                                            // A failed upload returns at once, so no timer starts
                                            // and no success message appears.
                                            if (EP_setting_upload("ConfigurationService\\Operation", "Configuration_e-Signage_setting.zip") == false)
                                            {
                                                return;
                                            }

                                            // Password.zip is uploaded only while Password.dat
                                            // exists in tmpOperationDir. Password.dat is deleted
                                            // only after that upload succeeds. The password timer
                                            // starts whether or not the upload succeeded.
                                            if (File.Exists(tmpOperationDir + "Password.dat") == true)
                                            {
                                                EP_setting_delete("ConfigurationService\\Operation", "Result_Password.txt");
                                                if (EP_setting_upload("ConfigurationService\\Operation", "Password.zip"))
                                                {
                                                    File.Delete(tmpOperationDir + "Password.dat");
                                                }
                                                // Removing the handler before adding it keeps
                                                // exactly one subscription, even when this path runs
                                                // several times. The timer then fires every 2
                                                // seconds.
                                                passwordTimer.Tick -= Timer_Tick_password;
                                                passwordTimer.Tick += Timer_Tick_password;
                                                passwordTimer.Interval = new TimeSpan(0, 0, 2);
                                                passwordTimer.Tag = "password";
                                                timercount = 0;
                                                passwordTimer.Start();

                                            }

                                            // The result timer shares timercount with the password
                                            // timer, and the counter is reset here again. Its Tag
                                            // "es" is the same tag that BtnESSettings_get_Click
                                            // passes to EPSettings_get.
                                            resultTimer.Tick -= Timer_Tick_result;
                                            resultTimer.Tick += Timer_Tick_result;
                                            resultTimer.Interval = new TimeSpan(0, 0, 2);
                                            resultTimer.Tag = "es";
                                            timercount = 0;
                                            resultTimer.Start();

                                            var savedDlg = new MsgDialog2();
                                            savedDlg.Owner = this;
                                            savedDlg.msgDialog2.Content = Resources["str_ESsettingSaved"];
                                            savedDlg.ShowDialog();
                                        }
                                    }
                                }
                                else
                                {
                                    // The unencrypted path does the same steps with an empty zip
                                    // password and never sends Password.zip.
                                    if (Zip_fromFile(tmpOperationDir + "Configuration_e-Signage_setting.dat", "Configuration_e-Signage_setting.zip", "") == true)
                                    {
                                        File.Delete(tmpOperationDir + "Configuration_e-Signage_setting.dat");
                                        EP_setting_delete("ConfigurationService\\Operation", "Result_Configuration_e-Signage_setting.txt");

                                        if (EP_setting_upload("ConfigurationService\\Operation", "Configuration_e-Signage_setting.zip") == false)
                                        {
                                            return;
                                        }
                                        resultTimer.Tick -= Timer_Tick_result;
                                        resultTimer.Tick += Timer_Tick_result;
                                        resultTimer.Interval = new TimeSpan(0, 0, 2);
                                        resultTimer.Tag = "es";
                                        timercount = 0;
                                        resultTimer.Start();

                                        var savedDlg = new MsgDialog2();
                                        savedDlg.Owner = this;
                                        savedDlg.msgDialog2.Content = Resources["str_ESsettingSaved"];
                                        savedDlg.ShowDialog();
                                    }
                                }
                            }
                            else
                            {
                                var dlg = new MsgDialog2();
                                dlg.Owner = this;
                                dlg.msgDialog2.Content = Resources["str_connectError"];
                                dlg.ShowDialog();
                            }
                            break;
                        case (int)device_type.folder:
                            // The folder path writes the .dat to the chosen location, zips it, and
                            // deletes the .dat only after a successful zip. If zipping fails, the
                            // .dat stays where it was written.
                            var saveFileDialog = new Microsoft.Win32.SaveFileDialog();
                            saveFileDialog.FileName = "Configuration_e-Signage_setting.dat";
                            saveFileDialog.Filter = "e-Signage S settings file (Configuration_e-Signage_setting.dat)|Configuration_e-Signage_setting.dat";
                            saveFileDialog.Title = "保存先を選択してください (Select saving path.)";
                            if(saveFileDialog.ShowDialog() == true)
                            {
                                json.Output(tmpJson, saveFileDialog.FileName, false);
                                if (encFlag == 1)
                                {
                                    var encdialog = new EncryptControl();
                                    encdialog.Owner = this;
                                    if (encdialog.ShowDialog() == true)
                                    {
                                        // Nothing is zipped unless the password dialog is
                                        // confirmed, and in that case the plain .dat stays at the
                                        // chosen path.
                                        if (Zip_fromFile(saveFileDialog.FileName, "Configuration_e-Signage_setting.zip", encryptKey) == true)
                                        {
                                            if (File.Exists(tmpOperationDir + "Password.dat") == true)
                                            {
                                                // Password.zip is copied next to the chosen file,
                                                // overwriting any earlier copy. Deleting
                                                // Password.dat afterwards makes later saves skip
                                                // this step.
                                                File.Copy(tmpOperationDir + "Password.zip", System.IO.Path.GetDirectoryName(saveFileDialog.FileName) + "\\Password.zip", true);
                                                File.Delete(tmpOperationDir + "Password.dat");

                                            }
                                            var savedDlg = new MsgDialog2();
                                            savedDlg.Owner = this;
                                            savedDlg.msgDialog2.Content = Resources["str_ESsettingSaved"];
                                            savedDlg.ShowDialog();
                                            // The .dat is deleted only after the user closes the
                                            // success dialog.
                                            File.Delete(saveFileDialog.FileName);

                                        }
                                    }
                                }
                                else
                                {
                                    if (Zip_fromFile(saveFileDialog.FileName, "Configuration_e-Signage_setting.zip", "") == true)
                                    {
                                        var savedDlg = new MsgDialog2();
                                        savedDlg.Owner = this;
                                        savedDlg.msgDialog2.Content = Resources["str_ESsettingSaved"];
                                        savedDlg.ShowDialog();
                                        File.Delete(saveFileDialog.FileName);
                                    }
                                }
                            }
                            break;
                        default:
                            break;
                    }
                    
                }
            }
            catch
            {
                // An object initializer builds, fills and shows the error dialog in one statement.
                new MsgDialog2 { Owner = this, msgDialog2 = { Content = Resources["str_Exception_error"] } }.ShowDialog();
            }
        }

        /// <summary>
        /// Returns 1 when a file whose path contains "Settings_info.zip" was unzipped, and 2 when
        /// the user cancels the password dialog. It returns 0 when the file is missing, has another
        /// name, or throws. EPstatus_EncryptStatus is set to Off or On according to which unzip
        /// attempt succeeded.
        /// </summary>
        public int GetStatus_SettingsFile(string fileName)
        {
            try
            {
                if (File.Exists(fileName))
                {
                    if (fileName.Contains("Settings_info.zip"))
                    {
                        try
                        {
                            Unzip_toFile(fileName, "");
                            EPstatus_EncryptStatus.Content = Resources["str_Off"];
                        }
                        catch
                        {
                            try
                            {
                                Unzip_toFile(fileName, encryptKey);
                                EPstatus_EncryptStatus.Content = Resources["str_On"];
                            }
                            catch
                            {
                                var dlg = new EncryptControl_unzip();
                                dlg.Owner = this;
                                if (dlg.ShowDialog() == true)
                                {
                                    // If the password just entered still fails, the exception
                                    // reaches the outer catch and the method returns 0 instead of
                                    // 2.
                                    Unzip_toFile(fileName, encryptKey);
                                    EPstatus_EncryptStatus.Content = Resources["str_On"];
                                }
                                else
                                {
                                    return 2;
                                }
                            }
                        }
                        return 1;

                    }

                }
            }
            catch (Exception)
            {
                Log("GetStatus_SettingsFile - error : " + fileName);
                return 0;
            }
            return 0;
        }

        /// <summary>
        /// Index 0 disables every network field. Index 1 enables only the FTP fields and the FTP
        /// reveal box. Index 2 enables HTTP, group and player IDs, proxy, HTTP mode and clock
        /// adjustment. Every case unchecks all reveal boxes and hides the plain-text copies, so no
        /// password stays visible after a switch.
        /// </summary>
        private void ESsetting_deliveryMethod_Selected(object sender, SelectionChangedEventArgs e)
        {
            switch (ESsetting_deliveryMethod.SelectedIndex)
            {
                case 0:
                    ESsetting_FTP_port.IsEnabled = false;
                    ESsetting_FTP_user.IsEnabled = false;
                    ESsetting_FTP_pw.IsEnabled = false;

                    ESsetting_HTTP_host.IsEnabled = false;
                    ESsetting_HTTP_port.IsEnabled = false;
                    ESsetting_HTTP_user.IsEnabled = false;
                    ESsetting_HTTP_pw.IsEnabled = false;
                    ESsetting_HTTPmode.IsEnabled = false;
                    ESsetting_groupID.IsEnabled = false;
                    ESsetting_playerID.IsEnabled = false;

                    ESsetting_proxy_host.IsEnabled = false;
                    ESsetting_proxy_port.IsEnabled = false;
                    ESsetting_proxy_user.IsEnabled = false;
                    ESsetting_proxy_pw.IsEnabled = false;
                    ESsetting_FTP_pw_check.IsEnabled = false;
                    ESsetting_HTTP_pw_check.IsEnabled = false;
                    ESsetting_proxy_pw_check.IsEnabled = false;
                    ESsetting_FTP_pw_check.IsChecked = false;
                    ESsetting_HTTP_pw_check.IsChecked = false;
                    ESsetting_proxy_pw_check.IsChecked = false;
                    ESsetting_FTP_pw_text.Visibility = Visibility.Hidden;
                    ESsetting_HTTP_pw_text.Visibility = Visibility.Hidden;
                    ESsetting_proxy_pw_text.Visibility = Visibility.Hidden;
                    ESsetting_clockAdjust.IsEnabled = false;

                    break;
                case 1:
                    ESsetting_FTP_port.IsEnabled = true;
                    ESsetting_FTP_user.IsEnabled = true;
                    ESsetting_FTP_pw.IsEnabled = true;

                    ESsetting_HTTP_host.IsEnabled = false;
                    ESsetting_HTTP_port.IsEnabled = false;
                    ESsetting_HTTP_user.IsEnabled = false;
                    ESsetting_HTTP_pw.IsEnabled = false;
                    ESsetting_HTTPmode.IsEnabled = false;
                    ESsetting_groupID.IsEnabled = false;
                    ESsetting_playerID.IsEnabled = false;

                    ESsetting_proxy_host.IsEnabled = false;
                    ESsetting_proxy_port.IsEnabled = false;
                    ESsetting_proxy_user.IsEnabled = false;
                    ESsetting_proxy_pw.IsEnabled = false;
                    ESsetting_FTP_pw_check.IsEnabled = true;
                    ESsetting_HTTP_pw_check.IsEnabled = false;
                    ESsetting_proxy_pw_check.IsEnabled = false;
                    ESsetting_FTP_pw_check.IsChecked = false;
                    ESsetting_HTTP_pw_check.IsChecked = false;
                    ESsetting_proxy_pw_check.IsChecked = false;
                    ESsetting_FTP_pw_text.Visibility = Visibility.Hidden;
                    ESsetting_HTTP_pw_text.Visibility = Visibility.Hidden;
                    ESsetting_proxy_pw_text.Visibility = Visibility.Hidden;
                    ESsetting_clockAdjust.IsEnabled = false;


                    break;
                case 2:
                    ESsetting_FTP_port.IsEnabled = false;
                    ESsetting_FTP_user.IsEnabled = false;
                    ESsetting_FTP_pw.IsEnabled = false;

                    ESsetting_HTTP_host.IsEnabled = true;
                    ESsetting_HTTP_port.IsEnabled = true;
                    ESsetting_HTTP_user.IsEnabled = true;
                    ESsetting_HTTP_pw.IsEnabled = true;
                    ESsetting_HTTPmode.IsEnabled = true;

                    ESsetting_groupID.IsEnabled = true;
                    ESsetting_playerID.IsEnabled = true;

                    ESsetting_proxy_host.IsEnabled = true;
                    ESsetting_proxy_port.IsEnabled = true;
                    ESsetting_proxy_user.IsEnabled = true;
                    ESsetting_proxy_pw.IsEnabled = true;
                    ESsetting_FTP_pw_check.IsEnabled = false;
                    ESsetting_HTTP_pw_check.IsEnabled = true;
                    ESsetting_proxy_pw_check.IsEnabled = true;
                    ESsetting_FTP_pw_check.IsChecked = false;
                    ESsetting_HTTP_pw_check.IsChecked = false;
                    ESsetting_proxy_pw_check.IsChecked = false;
                    ESsetting_FTP_pw_text.Visibility = Visibility.Hidden;
                    ESsetting_HTTP_pw_text.Visibility = Visibility.Hidden;
                    ESsetting_proxy_pw_text.Visibility = Visibility.Hidden;
                    ESsetting_clockAdjust.IsEnabled = true;

                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Checking the box copies the current password into the visible text box. It is a one-time
        /// copy: later typing in the password box is not shown until the box is checked again.
        /// Unchecking only hides the text box and does not clear it.
        /// </summary>
        private void ESsetting_FTP_pw_checked(object sender, RoutedEventArgs e)
        {
            if(ESsetting_FTP_pw_check.IsChecked == true)
            {
                ESsetting_FTP_pw_text.Visibility = Visibility.Visible;
                ESsetting_FTP_pw_text.Text = ESsetting_FTP_pw.Password;
            }
            else
            {
                ESsetting_FTP_pw_text.Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Same reveal behaviour as the FTP box, for the HTTP password.
        /// </summary>
        private void ESsetting_HTTP_pw_checked(object sender, RoutedEventArgs e)
        {
            if (ESsetting_HTTP_pw_check.IsChecked == true)
            {
                ESsetting_HTTP_pw_text.Visibility = Visibility.Visible;
                ESsetting_HTTP_pw_text.Text = ESsetting_HTTP_pw.Password;
            }
            else
            {
                ESsetting_HTTP_pw_text.Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Same reveal behaviour as the FTP box, for the proxy password.
        /// </summary>
        private void ESsetting_proxy_pw_checked(object sender, RoutedEventArgs e)
        {
            if (ESsetting_proxy_pw_check.IsChecked == true)
            {
                ESsetting_proxy_pw_text.Visibility = Visibility.Visible;
                ESsetting_proxy_pw_text.Text = ESsetting_proxy_pw.Password;
            }
            else
            {
                ESsetting_proxy_pw_text.Visibility = Visibility.Hidden;
            }
        }

        // AES-256 key of the FTP, HTTP and proxy passwords in the e-Signage settings file
        private const string AesKey = "ckRUW3e45GvLFe61NfqwOq257LgFI4z0";

        /// <summary>
        /// Encrypts with AES (256-bit key taken from the UTF-8 bytes of AesKey, ECB mode, PKCS7
        /// padding) and returns Base64 with "+" changed to "-" and "/" to "_". Any "=" padding is
        /// kept. For example, a 5-byte password pads to one 16-byte block and becomes 24
        /// characters. Empty input returns "" without encrypting.
        /// </summary>
        private string Encrypt(string text)
        {
            if (text.Length > 0)
            {
                var key = Encoding.UTF8.GetBytes(AesKey);
                var aesProvider = new AesCryptoServiceProvider();
                aesProvider.BlockSize = 128;
                aesProvider.KeySize = 256;
                aesProvider.Mode = CipherMode.ECB;
                aesProvider.Padding = PaddingMode.PKCS7;
                aesProvider.Key = key;
                byte[] plainBytes = Encoding.UTF8.GetBytes(text);
                using (var encryptor = aesProvider.CreateEncryptor())
                {
                    return Convert.ToBase64String(encryptor.TransformFinalBlock(plainBytes, 0, plainBytes.Length)).Replace("+", "-").Replace("/", "_");
                }
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Reverses the character mapping of Encrypt and decrypts with the same settings. Text that
        /// is not Base64, or has the wrong length or padding, throws. The callers catch that and
        /// show the stored text instead, so an empty stored password ends up as an empty field
        /// either way.
        /// </summary>
        private string Decrypt(string text)
        {
            var key = Encoding.UTF8.GetBytes(AesKey);
            var aesProvider = new AesCryptoServiceProvider();
            aesProvider.BlockSize = 128;
            aesProvider.KeySize = 256;
            aesProvider.Mode = CipherMode.ECB;
            aesProvider.Padding = PaddingMode.PKCS7;
            aesProvider.Key = key;
            byte[] encryptedBytes = Convert.FromBase64String(text.Replace("-", "+").Replace("_", "/"));
            using (var decryptor = aesProvider.CreateDecryptor())
            {
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(encryptedBytes, 0, encryptedBytes.Length));
            }
        }


        /// <summary>
        /// Clears encryptKey so the unzip attempts start without a password. It then loads from the
        /// first removable drive that reports ready and stops after that drive, whether the load
        /// succeeded or not. Returns true only when GetESsettingsData_fromFile succeeds. If no
        /// removable drive is ready, it returns false with no message.
        /// </summary>
        private bool EP_ESsetting_loadFromUSB()
        {
            bool result = false;
            encryptKey = "";

            try
            {
                foreach (DriveInfo drive in DriveInfo.GetDrives())
                {
                    if (drive.DriveType == DriveType.Removable)
                    {
                        if (drive.IsReady)
                        {
                            string path = drive.RootDirectory.FullName;
                            // Dropping the last character removes the trailing backslash of the
                            // root, so "E:\" is shown as "E:" after the volume label.
                            ES_setting_path.Text = drive.VolumeLabel + " (" + path.Substring(0, path.Length - 1) + ")";
                            ES_setting_path.Foreground = new SolidColorBrush(Colors.Black);

                            string fileName = drive.RootDirectory.FullName + "\\ConfigurationService\\Operation\\Configuration_e-Signage_setting.zip";
                            // The .zip is preferred. If it is absent, the .dat path is used even
                            // when that file is also missing, which ends in the "load failed"
                            // message.
                            if (!File.Exists(fileName))
                            {
                                fileName = drive.RootDirectory.FullName + "\\ConfigurationService\\Operation\\Configuration_e-Signage_setting.dat";
                            }

                            // ESsetting_path is recorded before loading, so it is set even when
                            // the load fails.
                            ESsetting_path = fileName;

                            if (GetESsettingsData_fromFile(fileName))
                            {
                                var dlg = new MsgDialog2();
                                dlg.Owner = this;
                                dlg.msgDialog2.Content = Resources["str_load_settingCompleted"];
                                dlg.ShowDialog();
                                result = true;
                            }
                            else
                            {
                                var dlg = new MsgDialog2();
                                dlg.Owner = this;
                                dlg.msgDialog2.Content = Resources["str_load_settingFailed"];
                                dlg.ShowDialog();
                            }
                            break;
                        }

                    }

                }

            }
            catch
            {
                var dlg = new MsgDialog2();
                dlg.Owner = this;
                dlg.msgDialog2.Content = Resources["str_load_settingFailed"];
                dlg.ShowDialog();
            }
           
            return result;
        }

        /// <summary>
        /// Serializes ep_ESset again and writes it under foldername on the first drive whose type
        /// is Removable, then stops. It zips with encryptKey when encrypt is true and with an empty
        /// password otherwise. The .dat is deleted after a successful zip. Any exception shows the
        /// "save failed" dialog.
        /// </summary>
        private void EP_ESsetting_saveToUSB(string foldername, string filename, bool encrypt)
        {
            try
            {
                JsonCreator json = new JsonCreator();

                string tmpJson = json.Create(ep_ESset);

                foreach (DriveInfo drive in DriveInfo.GetDrives())
                {
                    if (drive.DriveType == DriveType.Removable)
                    {
                        string dirpath = drive.RootDirectory.FullName + "\\" + foldername;
                        string filepath = dirpath + "\\" + filename;

                        // The only callers pass a .dat name, so this check passes for them. Any
                        // other name falls through to the failure message.
                        if (filepath.Contains("\\") && filepath.Contains(".dat"))
                        {
                            json.Output(tmpJson, filepath, false);
                            if (encrypt)
                            {
                                if (Zip_fromFile(filepath, "Configuration_e-Signage_setting.zip", encryptKey) == true)
                                {
                                    File.Delete(filepath);

                                    if (File.Exists(tmpOperationDir + "Password.dat") == true)
                                    {
                                        // With encryption on, Password.zip from tmpOperationDir is
                                        // copied into the same USB folder. Password.dat is then
                                        // deleted so later saves do not copy it again.
                                        File.Copy(tmpOperationDir + "Password.zip", dirpath + "\\Password.zip", true);
                                        File.Delete(tmpOperationDir + "Password.dat");
                                    }
                                    var dlg = new MsgDialog2();
                                    dlg.Owner = this;
                                    dlg.msgDialog2.Content = Resources["str_savetoUSB_Completed"];
                                    dlg.ShowDialog();
                                }
                            }
                            else
                            {
                                if (Zip_fromFile(filepath, "Configuration_e-Signage_setting.zip", "") == true)
                                {
                                    File.Delete(filepath);

                                    var dlg = new MsgDialog2();
                                    dlg.msgDialog2.Content = Resources["str_savetoUSB_Completed"];
                                    dlg.ShowDialog();
                                }
                            }
                        }
                        else
                        {
                            var dlg = new MsgDialog2();
                            dlg.Owner = this;
                            dlg.msgDialog2.Content = Resources["str_savetoUSB_Failed"];
                            dlg.ShowDialog();
                        }
                        break;
                    }
                }
            }
            catch
            {
                new MsgDialog2 { Owner = this, msgDialog2 = { Content = Resources["str_savetoUSB_Failed"] } }.ShowDialog();
            }
        }

        /// <summary>
        /// Sends the load request to the source picked in DeviceSelect: a USB drive, the device
        /// (EPSettings_get with "es"), or a file dialog. Exceptions are swallowed with no message.
        /// </summary>
        private void BtnESSettings_get_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var dev_window = new DeviceSelect();
                dev_window.Owner = this;
                if (dev_window.ShowDialog() == true)
                {
                    Log("ESSettings_get : " + dev_window.selected_device);
                    switch (dev_window.selected_device)
                    {
                        case (int)device_type.USB:
                            // If no USB drive is found, a message is shown and nothing is loaded.
                            if (DeviceSelect.CheckUSBdevice() == "")
                            {
                                var dlg = new MsgDialog2();
                                dlg.Owner = this;
                                dlg.msgDialog2.Content = Resources["str_noUSB"];
                                dlg.ShowDialog();
                            }
                            else
                            {
                                EP_ESsetting_loadFromUSB();
                            }
                            break;
                        case (int)device_type.epDevice:
                            EPSettings_get("es");
                            break;
                        case (int)device_type.folder:
                            ESsettings_load();
                            break;
                        default:
                            break;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Clears encryptKey, lets the user pick a .dat or a matching .zip, and loads it. It
        /// returns the chosen path on success and null on cancel, failure or exception. The path
        /// label is updated before loading, but ESsetting_path is copied from it only after a
        /// successful load.
        /// </summary>
        private string ESsettings_load()
        {
            encryptKey = "";
            try
            {
                var openFileDialog = new Microsoft.Win32.OpenFileDialog();
                openFileDialog.Filter = "Setting file |Configuration_e-Signage_setting.dat;Configuration_e-Signage_setting*.zip|All files (*.*)|*.*";
                openFileDialog.Title = "ファイルを選択 (Select file.)";
                if (openFileDialog.ShowDialog() == true)
                {
                    ES_setting_path.Text = System.IO.Path.GetFullPath(openFileDialog.FileName);
                    ES_setting_path.Foreground = new SolidColorBrush(Colors.Black);
                    if (GetESsettingsData_fromFile(openFileDialog.FileName))
                    {
                        var dlg = new MsgDialog2();
                        dlg.Owner = this;
                        dlg.msgDialog2.Content = Resources["str_load_completed"];
                        dlg.ShowDialog();

                        ESsetting_path = ES_setting_path.Text;
                        return openFileDialog.FileName;
                    }
                    else
                    {
                        var dlg = new MsgDialog2();
                        dlg.Owner = this;
                        dlg.msgDialog2.Content = Resources["str_load_failed"];
                        dlg.ShowDialog();
                    }
                }
            }
            catch (Exception)
            {

            }
            return null;
        }

        /// <summary>
        /// The reset runs only after the confirmation dialog returns true.
        /// </summary>
        private void ESsetting_SettingReset_Click(object sender, RoutedEventArgs e)
        {
            var msgd = new MsgDialog();
            msgd.Owner = this;
            msgd.msgDialog.Content = Resources["str_ESsettingReset"];
            msgd.btn_OK.Content = Resources["str_Reset"];
            if (msgd.ShowDialog() == true)
            {
                ESsettings_clear();
            }
        }

        /// <summary>
        /// Reloads the bundled default file from tmpRootDir and ignores whether that worked. The
        /// path label is then set to the "no setting file" text in gray, and exceptions are
        /// swallowed.
        /// </summary>
        private void ESsettings_clear()
        {
            try
            {
                // "_default" in the name makes GetESsettingsData_fromFile read it whole (Parse_ES).
                GetESsettingsData_fromFile(tmpRootDir + "\\Configuration_e-Signage_setting_default.dat");

                ES_setting_path.Text = (string)Resources["str_noSettingFile"];
                ES_setting_path.Foreground = new SolidColorBrush(Colors.Gray);
            }
            catch { }
        }



        /// <summary>
        /// Status is always fetched from the device, using EPSettings_get with the "status" tag.
        /// </summary>
        private void BtnEPStatus_get_Click(object sender, RoutedEventArgs e)
        {
            EPSettings_get("status");
        }

        /// <summary>
        /// Blanks the device status labels. EPstatus_EncryptStatus, which GetStatus_SettingsFile
        /// sets, is not among them and keeps its value.
        /// </summary>
        private void EPstatus_clear()
        {
            EPstatus_model.Content = "";
            EPstatus_SN.Content = "";
            EPstatus_panelInfo.Content = "";
            EPstatus_Storage.Content = "";
            EPstatus_IPAddress.Content = "";
            EPstatus_MacAddress.Content = "";
            EPstatus_BT_DeviceName.Content = "";
            EPstatus_BT_MacAddress.Content = "";
            EPstatus_FW_version.Content = "";
        }

    }
}
