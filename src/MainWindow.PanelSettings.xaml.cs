/*
 * Moves panel settings between ep_set and the controls on the settings page.
 * GetSettingsData_fromFile reads a .dat file or unzips a .zip, trying no password, then
 * encryptKey, then a key asked for in a dialog. It parses the file through JsonCreator into ep_set
 * and copies each field into its control. BtnSavePanelSetting2_Click does the reverse: it copies
 * the controls into the same ep_set, serializes it, and writes it to a removable drive, to the
 * device by upload, or to a chosen folder, zipping with or without encryptKey. Timezone.csv under
 * tmpRootDir maps stored zone ids to combo text in both directions, and toggle handlers keep
 * dependent controls enabled or visible to match their switches.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Resources;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Globalization;
using System.Windows.Media.Animation;
using Microsoft.Win32;
using System.Windows.Threading;
using MahApps.Metro.Controls;

namespace epSettingApp
{
    public partial class MainWindow : MetroWindow
    {
        /// <summary>
        /// Returns false for a missing file, for a name that contains neither ".zip" nor ".dat", or
        /// for any exception while parsing or filling controls; it returns true only after every
        /// control, including the 802.1X block, has been filled. The extension tests use Contains
        /// rather than an ending check, so any name containing ".zip" takes the unzip path.
        /// </summary>
        public bool GetSettingsData_fromFile(string fileName)
        {
            try
            {
                if (!File.Exists(fileName)) return false;
                
                if (fileName.Contains(".zip"))
                {
                    try
                    {
                        // The fixed .dat name is appended to whatever Unzip_toFile returns, so the
                        // zip must contain that file. A throw with no password falls through to
                        // the stored encryptKey and then to the key dialog.
                        fileName = Unzip_toFile(fileName, "") + "\\Configuration_system_setting.dat";
                    }
                    catch
                    {
                        try
                        {
                            fileName = Unzip_toFile(fileName, encryptKey) + "\\Configuration_system_setting.dat";
                        }
                        catch
                        {
                            // If the dialog returns anything but true, fileName is still the zip
                            // path and goes on to Parse_setting as it is.
                            var encdialog = new EncryptControl_unzip() { Owner = this };
                            if (encdialog.ShowDialog() == true)
                            {
                                // This retries with encryptKey after the dialog closes with true;
                                // a throw here reaches the outer catch, which returns false.
                                fileName = Unzip_toFile(fileName, encryptKey) + "\\Configuration_system_setting.dat";
                            }
                        }
                    }
                }
                else
                {
                    // A file picked without ".dat" in its name is refused with a message before
                    // any parsing.
                    if (!fileName.Contains(".dat"))
                    {
                        new MsgDialog2() { Owner = this, msgDialog2 = { Content = this.Resources["str_selectFile"] } }.ShowDialog();
                        return false;
                    }
                }

                JsonCreator js = new JsonCreator();
                // ep_set is replaced as a whole, and the save path later writes into this same
                // object. Fields the page never writes back, such as the 802.1X status dates, are
                // therefore carried unchanged through a load-and-save round trip.
                ep_set = js.Parse_setting(fileName);

                // Both extra-app panels start hidden, and only the branch that matches DefaultApp
                // shows one of them.
                EPsetting_prein_software.Visibility = Visibility.Hidden;
                EPsetting_added_software.Visibility = Visibility.Hidden;
                // Index map: 0 and 1 are the two fixed packages, 3 is any of the three built-in
                // packages listed below (shown in the preinstalled panel), and 2 is any other
                // package (shown in the added-software panel). For 2 and 3 the package name is
                // kept in added_app so that the save path can write it back unchanged.
                if (ep_set.DefaultApp == "com.tpv.slideshow")
                {
                    EPsetting_DefaultApp.SelectedIndex = 0;
                }
                else if (ep_set.DefaultApp == "jp.co.sharp.visualsolutions.e_signage_player_001")
                {
                    EPsetting_DefaultApp.SelectedIndex = 1;
                }
                else if (ep_set.DefaultApp == "com.tpvsz.eink.launcher" || ep_set.DefaultApp == "com.android.settings" || ep_set.DefaultApp == "com.android.documentsui")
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

                // Only the exact string "on" turns a switch on, so an empty or unknown value loads
                // as off.
                if (ep_set.WiFiSetting.NetworkEnable == "on")
                {
                    EPsetting_NetworkEnable.IsOn = true;
                }
                else
                {
                    EPsetting_NetworkEnable.IsOn = false;
                }
                EPsetting_WiFiSSID.Text = ep_set.WiFiSetting.SSID;
                // The stored code is shown first and then replaced for three known codes: "WPA"
                // becomes "WPA2-Personal", "nopass" becomes "Enhanced Open", and "WEP" stays
                // "WEP". Any other value is shown as stored.
                EPsetting_WiFiSecurity.Text = ep_set.WiFiSetting.Security;
                if (ep_set.WiFiSetting.Security == "WPA")
                {
                    EPsetting_WiFiSecurity.Text = "WPA2-Personal";
                }
                else if (ep_set.WiFiSetting.Security == "nopass")
                {
                    EPsetting_WiFiSecurity.Text = "Enhanced Open";
                }
                else if (ep_set.WiFiSetting.Security == "WEP")
                {
                    EPsetting_WiFiSecurity.Text = "WEP";
                }
                EPsetting_WiFiPW.Password = ep_set.WiFiSetting.PW;
                // The DHCP test is inverted: only "off" turns DHCP off, so an empty or unknown
                // value loads as DHCP on.
                if (ep_set.WiFiSetting.DHCP == "off")
                {
                    EPsetting_DHCP.IsOn = false;
                }
                else
                {
                    EPsetting_DHCP.IsOn = true;
                }
                // Static address fields are filled even when DHCP is on; the enable state decides
                // whether they can be edited.
                EPsetting_IPAddress.Text = ep_set.WiFiSetting.IPAddress;
                EPsetting_Gateway.Text = ep_set.WiFiSetting.Gateway;
                EPsetting_SubnetMask.Text = ep_set.WiFiSetting.SubnetMask;
                EPsetting_DNS.Text = ep_set.WiFiSetting.DNS;

                if (ep_set.BTSetting == "on")
                {
                    EPsetting_BT.IsOn = true;
                }
                else
                {
                    EPsetting_BT.IsOn = false;
                }

                // Language index 0 is never used for a code. Both "ja-JP" and "ja_JP" select 2,
                // and any unknown code falls back to 1 (en-US). Because the save path writes
                // "ja-JP", a stored "ja_JP" comes back with a hyphen.
                switch (ep_set.Language)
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

                // Network time uses the same rule, where only "on" counts as on.
                if (ep_set.NetworkTime == "on")
                {
                    EPsetting_NetworkTime.IsOn = true;
                }
                else
                {
                    EPsetting_NetworkTime.IsOn = false;
                }
                EPsetting_Date.Text = ep_set.Date;
                // DateTime.Parse uses the current culture and throws on an empty or malformed
                // Time. The outer catch then returns false, even though the controls above have
                // already been changed.
                EPsetting_Time.SelectedDateTime = DateTime.Parse(ep_set.Time);

                try
                {
                    // A missing file or a row with fewer than four columns drops to the catch and
                    // selects the first timezone, even after a match.
                    using (System.IO.StreamReader reader = new System.IO.StreamReader(tmpRootDir + "Timezone.csv", Encoding.UTF8))
                    {
                        while (!reader.EndOfStream)
                        {
                            string[] tempData = reader.ReadLine().Split(',');
                            // Combo text is "UTC " + column 0 + column 3 + " (" + column 2 + ")",
                            // and column 2 is the zone id held in ep_set.Timezone. For example,
                            // the row a,b,Zone/X,d gives "UTC ad (Zone/X)".
                            string timezone_combobox_text = "UTC " + tempData[0] + tempData[3] + " (" + tempData[2] + ")";
                            // Only the Asia/Tokyo row builds its text from column 1 instead of
                            // column 3; the save lookup builds the same text so that both
                            // directions match.
                            if (tempData[2] == "Asia/Tokyo")
                            {
                                timezone_combobox_text = "UTC " + tempData[0] + tempData[1] + " (" + tempData[2] + ")";
                            }
                            // The loop reads every row and does not stop at a match, so if two
                            // rows share an id the later row wins. If no row matches, the
                            // selection is left as it was.
                            if (ep_set.Timezone == tempData[2])
                            {
                                // Selection works by string equality, so this text must equal an
                                // item already in the combo exactly.
                                EPsetting_Timezone.SelectedItem = timezone_combobox_text;
                            }
                        }
                    }
                }
                catch {
                    EPsetting_Timezone.SelectedIndex = 0;
                }

                // Any value other than "off" or "on" selects index 2, which the save path writes
                // back as "Message".
                if (ep_set.TemperetureMode == "off")
                {
                    EPsetting_TemperetureMode.SelectedIndex = 0;
                }
                else if (ep_set.TemperetureMode == "on")
                {
                    EPsetting_TemperetureMode.SelectedIndex = 1;
                }
                else
                {
                    EPsetting_TemperetureMode.SelectedIndex = 2;
                }

                // Key lock and USB port switches follow the same rule, where only "on" counts as
                // on.
                if (ep_set.KeyLockEnable == "on")
                {
                    EPsetting_KeyLockEnable.IsOn = true;
                }
                else
                {
                    EPsetting_KeyLockEnable.IsOn = false;
                }

                if (ep_set.USBportProhibit == "on")
                {
                    EPsetting_USBportProhibit.IsOn = true;
                }
                else
                {
                    EPsetting_USBportProhibit.IsOn = false;
                }

                // The 802.1X controls are filled last, from the same ep_set.
                Btn_WiFi_802_load();

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Turning the network on re-enables the Wi-Fi controls, but the four address fields are
        /// enabled only while DHCP is off, which matches EPsetting_DHCP_Checked. Turning it off
        /// disables the same group, forces network time off, and unchecks and hides the plain-text
        /// password view.
        /// </summary>
        private void EPsetting_NetworkEnable_Checked(object sender, RoutedEventArgs e)
        {
            if (EPsetting_NetworkEnable.IsOn == true)
            {                
                EPsetting_WiFiSSID.IsEnabled = true;
                EPsetting_WiFiSecurity.IsEnabled = true;
                EPsetting_WiFiPW.IsEnabled = true;
                EPsetting_DHCP.IsEnabled = true;
                EPsetting_NetworkTime.IsEnabled = true;
                EPsetting_WiFiPW_check.IsEnabled = true;
                // Network time is re-enabled here but stays off if the branch below switched it
                // off earlier.
                EPsetting_WiFi_802_Enable.IsEnabled = true;

                if (EPsetting_DHCP.IsOn == false)
                {
                    EPsetting_IPAddress.IsEnabled = true;
                    EPsetting_Gateway.IsEnabled = true;
                    EPsetting_SubnetMask.IsEnabled = true;
                    EPsetting_DNS.IsEnabled = true;
                }
            }
            else
            {
                EPsetting_WiFiSSID.IsEnabled = false;
                EPsetting_WiFiSecurity.IsEnabled = false;
                EPsetting_WiFiPW.IsEnabled = false;
                EPsetting_DHCP.IsEnabled = false;
                EPsetting_IPAddress.IsEnabled = false;
                EPsetting_Gateway.IsEnabled = false;
                EPsetting_SubnetMask.IsEnabled = false;
                EPsetting_DNS.IsEnabled = false;                
                // Network time needs the network, so it is switched off before being disabled.
                EPsetting_NetworkTime.IsOn = false;
                EPsetting_NetworkTime.IsEnabled = false;
                // Unchecking the reveal box and hiding the text copy keeps the password from
                // staying visible while the field is disabled.
                EPsetting_WiFiPW_check.IsChecked = false;
                EPsetting_WiFiPW_check.IsEnabled = false;
                EPsetting_WiFiPW_text.Visibility = Visibility.Hidden;
                EPsetting_WiFi_802_Enable.IsEnabled = false;
            }
        }
        /// <summary>
        /// Static address fields can be edited only while DHCP is off. This handler reads only the
        /// DHCP switch, not the network switch.
        /// </summary>
        private void EPsetting_DHCP_Checked(object sender, RoutedEventArgs e)
        {
            if (EPsetting_DHCP.IsOn == false)
            {
                EPsetting_IPAddress.IsEnabled = true;
                EPsetting_Gateway.IsEnabled = true;
                EPsetting_SubnetMask.IsEnabled = true;
                EPsetting_DNS.IsEnabled = true;
            }
            else
            {
                EPsetting_IPAddress.IsEnabled = false;
                EPsetting_Gateway.IsEnabled = false;
                EPsetting_SubnetMask.IsEnabled = false;
                EPsetting_DNS.IsEnabled = false;
            }
        }
        /// <summary>
        /// Manual date and time can be edited only while network time is off.
        /// </summary>
        private void EPsetting_NetworkTime_checked(object sender, RoutedEventArgs e)
        {
            if (EPsetting_NetworkTime.IsOn == false)
            {
                EPsetting_Date.IsEnabled = true;
                EPsetting_Time.IsEnabled = true;
            }
            else
            {
                EPsetting_Date.IsEnabled = false;
                EPsetting_Time.IsEnabled = false;
            }
        }
        /// <summary>
        /// Writes the choice to the SETTINGS section of inifile as "1" or "0". Turning it on also
        /// sets admin_status to false; turning it off leaves admin_status unchanged.
        /// </summary>
        private void EPsetting_AdminPW_checked(object sender, RoutedEventArgs e)
        {
            if (EPsetting_AdminPW.IsOn)
            {
                WriteValueString("SETTINGS", "UseAdminPW", "1", inifile);

                admin_status = false;
            }
            else
            {
                WriteValueString("SETTINGS", "UseAdminPW", "0", inifile);
            }
        }
        /// <summary>
        /// The text copy is taken once, at the moment of checking; later edits in the password box
        /// are not mirrored while the copy is shown.
        /// </summary>
        private void EPsetting_WiFiPW_checked(object sender, RoutedEventArgs e)
        {
            if (EPsetting_WiFiPW_check.IsChecked == true)
            {
                EPsetting_WiFiPW_text.Visibility = Visibility.Visible;
                EPsetting_WiFiPW_text.Text = EPsetting_WiFiPW.Password;
            }
            else
            {
                EPsetting_WiFiPW_text.Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Copies every control into ep_set, serializes it, and asks DeviceSelect for a target,
        /// starting with USB selected. Any exception, including one from the missing-date or
        /// missing-time checks described below, ends with the generic error message; ep_set may
        /// already hold some of the new values by then.
        /// </summary>
        private void BtnSavePanelSetting2_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only static addressing is checked: the network must be on, an SSID given, and
                // DHCP off.
                if (EPsetting_NetworkEnable.IsOn == true && EPsetting_WiFiSSID.Text.Length != 0 && EPsetting_DHCP.IsOn == false)
                {
                    // If any of the four address fields is empty, the user is asked whether to
                    // continue; answering No cancels the save, answering Yes saves with the empty
                    // fields.
                    if (EPsetting_IPAddress.Text.Length == 0 || EPsetting_Gateway.Text.Length == 0 || EPsetting_SubnetMask.Text.Length == 0 || EPsetting_DNS.Text.Length == 0)
                    {

                        var dialog = new MsgDialog() { Owner = this };
                        dialog.msgDialog.Content = this.Resources["str_input_error"];
                        dialog.btn_OK.Content = this.Resources["str_Yes"];
                        dialog.btn_Cancel.Content = this.Resources["str_No"];
                        dialog.msgDialog.Margin = new Thickness(0, 25, 0, 0);
                        bool? result = dialog.ShowDialog();

                        if (result == false)
                        {
                            return;
                        }
                    }
                }

                // Indexes 2 and 3 both write added_app, so the package chosen by load or elsewhere
                // is saved back unchanged.
                if (EPsetting_DefaultApp.SelectedIndex == 0)
                {
                    ep_set.DefaultApp = "com.tpv.slideshow";
                }
                else if (EPsetting_DefaultApp.SelectedIndex == 1)
                {
                    ep_set.DefaultApp = "jp.co.sharp.visualsolutions.e_signage_player_001";
                }
                else
                {
                    ep_set.DefaultApp = added_app;
                }

                if (EPsetting_NetworkEnable.IsOn == true)
                {
                    ep_set.WiFiSetting.NetworkEnable = "on";
                }
                else
                {
                    ep_set.WiFiSetting.NetworkEnable = "off";
                }
                ep_set.WiFiSetting.SSID = EPsetting_WiFiSSID.Text;
                // The combo text is stored as shown, so a loaded "WPA" is written back as
                // "WPA2-Personal" and "nopass" as "Enhanced Open".
                ep_set.WiFiSetting.Security = EPsetting_WiFiSecurity.Text;
                // Text can be null here, for example when nothing is selected; it is replaced with
                // an empty string so the field is never null.
                if (ep_set.WiFiSetting.Security == null) ep_set.WiFiSetting.Security = "";
                // The password is taken from the password box, not from the optional plain-text
                // copy.
                ep_set.WiFiSetting.PW = EPsetting_WiFiPW.Password;
                if (EPsetting_DHCP.IsOn == true)
                {
                    ep_set.WiFiSetting.DHCP = "on";
                }
                else
                {
                    ep_set.WiFiSetting.DHCP = "off";
                }
                // Address fields are copied whatever the DHCP and network switches say.
                ep_set.WiFiSetting.IPAddress = EPsetting_IPAddress.Text;
                ep_set.WiFiSetting.Gateway = EPsetting_Gateway.Text;
                ep_set.WiFiSetting.SubnetMask = EPsetting_SubnetMask.Text;
                ep_set.WiFiSetting.DNS = EPsetting_DNS.Text;

                if (EPsetting_BT.IsOn == true)
                {
                    ep_set.BTSetting = "on";
                }
                else
                {
                    ep_set.BTSetting = "off";
                }

                // Index 0 and any unmapped index are written as en-US, which mirrors the fallback
                // on load.
                switch (EPsetting_Language.SelectedIndex)
                {
                    case 1:
                        ep_set.Language = "en-US";
                        break;
                    case 2:
                        ep_set.Language = "ja-JP";
                        break;
                    case 3:
                        ep_set.Language = "de-DE";
                        break;
                    case 4:
                        ep_set.Language = "fr-FR";
                        break;
                    case 5:
                        ep_set.Language = "es-ES";
                        break;
                    default:
                        ep_set.Language = "en-US";
                        break;
                }

                if (EPsetting_NetworkTime.IsOn == true)
                {
                    ep_set.NetworkTime = "on";
                }
                else
                {
                    ep_set.NetworkTime = "off";
                }
                // The date is written with the ja-JP culture and the "yyyy/MMM/d" pattern, so the
                // month part comes from that culture's abbreviated month names.
                var ci = new CultureInfo("ja-JP");
                // SelectedDate.Value throws when no date is chosen. The outer catch then ends the
                // save with the failure message.
                var date = EPsetting_Date.SelectedDate.Value;
                var datetext = date.ToString("yyyy/MMM/d", ci);
                ep_set.Date = datetext;

                var ci2 = new CultureInfo("en-GB");
                // SelectedDateTime.Value throws when no time is set, which sends the save to the
                // outer catch.
                var time = EPsetting_Time.SelectedDateTime.Value;
                // The "t" format in en-GB gives a 24-hour "HH:mm", for example 09:05.
                var timetext = time.ToString("t", ci2);
                // Only the first character is removed, so 09:05 becomes 9:05 and 00:30 becomes
                // 0:30.
                if (timetext.IndexOf("0") == 0)
                {
                    timetext = timetext.Remove(0, 1);
                }
                ep_set.Time = timetext;

                try
                {
                    using (System.IO.StreamReader reader = new System.IO.StreamReader(tmpRootDir + "Timezone.csv", Encoding.UTF8))
                    {
                        while (!reader.EndOfStream)
                        {
                            string[] tempData = reader.ReadLine().Split(',');
                            string timezone_combobox_text = "UTC " + tempData[0] + tempData[3] + " (" + tempData[2] + ")";
                            if (tempData[2] == "Asia/Tokyo")
                            {
                                timezone_combobox_text = "UTC " + tempData[0] + tempData[1] + " (" + tempData[2] + ")";
                            }
                            // This is the reverse of the load lookup: the selected text is
                            // compared with each row's built text. A null selection throws here,
                            // and the catch stores Asia/Tokyo.
                            if (EPsetting_Timezone.SelectedItem.ToString() == timezone_combobox_text)
                            {
                                // If no row matches, ep_set.Timezone keeps its loaded value; a
                                // missing file or a short row also lands in the catch below.
                                ep_set.Timezone = tempData[2];
                            }
                        }
                    }
                }
                catch
                {
                    ep_set.Timezone = "Asia/Tokyo";
                }

                // This is the inverse of the load map; index 2 is stored as "Message".
                if (EPsetting_TemperetureMode.SelectedIndex == 0)
                {
                    ep_set.TemperetureMode = "off";
                }
                else if (EPsetting_TemperetureMode.SelectedIndex == 1)
                {
                    ep_set.TemperetureMode = "on";
                }
                else
                {
                    ep_set.TemperetureMode = "Message";
                }

                if (EPsetting_KeyLockEnable.IsOn == true)
                {
                    ep_set.KeyLockEnable = "on";
                }
                else
                {
                    ep_set.KeyLockEnable = "off";
                }

                if (EPsetting_USBportProhibit.IsOn == true)
                {
                    ep_set.USBportProhibit = "on";
                }
                else
                {
                    ep_set.USBportProhibit = "off";
                }

                // This runs before serialization so the 802.1X fields go into the JSON. It writes
                // only while the 802.1X switch is on, so otherwise the loaded 802.1X values stay
                // in ep_set.
                Btn_WiFi_802_save();

                JsonCreator js = new JsonCreator();
                // jsontext is built once and used by the device and folder targets; the USB target
                // serializes ep_set again inside EP_setting_saveToUSB.
                var jsontext = js.Create(ep_set);

                var deviceSelect = new DeviceSelect() { Owner = this };
                // The device dialog opens with USB selected; if it is cancelled nothing is
                // written, but ep_set keeps the values copied above.
                deviceSelect.selected_device = (int)device_type.USB;
                var dialogResult = deviceSelect.ShowDialog();

                if (dialogResult == true)
                {
                    var encrypt_status = 0;
                    // UseEncrypt in inifile decides whether the zip gets a password, and without
                    // an ini file encryption is off. int.Parse throws on a missing or non-numeric
                    // value, which reaches the outer catch.
                    if (File.Exists(inifile))
                    {
                        encrypt_status = int.Parse(GetValueString("SETTINGS", "UseEncrypt", inifile));
                    }
                    switch (deviceSelect.selected_device)
                    {
                        case (int)device_type.USB:
                            // An empty result from CheckUSBdevice shows the no-USB message instead
                            // of saving.
                            if (DeviceSelect.CheckUSBdevice() != "")
                            {
                                if (encrypt_status == 1)
                                {
                                    // The encryption dialog comes before any write, so cancelling
                                    // it writes nothing to the drive.
                                    var encdialog = new EncryptControl() { Owner = this };
                                    dialogResult = encdialog.ShowDialog();
                                    if (dialogResult == true)
                                    {
                                        EP_setting_saveToUSB(@"ConfigurationService\Operation", @"Configuration_system_setting.dat", true);
                                    }
                                }
                                else
                                {
                                    EP_setting_saveToUSB(@"ConfigurationService\Operation", @"Configuration_system_setting.dat", false);
                                }
                            }
                            else
                            {
                                new MsgDialog2() { Owner = this, msgDialog2 = { Content = this.Resources["str_noUSB"] } }.ShowDialog();
                            }
                            break;
                        case (int)device_type.epDevice:
                            // Only a result containing "EP-" counts as a connected device;
                            // anything else shows the connection error.
                            if (DeviceSelect.CheckEPdevice().Contains("EP-"))
                            {
                                // The plain .dat is written to tmpOperationDir first and deleted only
                                // after zipping succeeds.
                                js.Output(jsontext, tmpOperationDir + "Configuration_system_setting.dat", false);

                                if (encrypt_status == 1)
                                {
                                    var encdialog = new EncryptControl() { Owner = this };
                                    dialogResult = encdialog.ShowDialog();
                                    if (dialogResult == true)
                                    {
                                        // If zipping fails, the .dat stays in tmpOperationDir and
                                        // nothing is uploaded or reported.
                                        if (Zip_fromFile(tmpOperationDir + "Configuration_system_setting.dat", "Configuration_system_setting.zip", encryptKey))
                                        {
                                            File.Delete(tmpOperationDir + "Configuration_system_setting.dat");

                                            // Any earlier result file on the device is removed
                                            // before the new upload, so the result timer started
                                            // below does not find one left from a previous save.
                                            EP_setting_delete(@"ConfigurationService\Operation", @"Result_Configuration_system_setting.txt");
                                            if (EP_setting_upload(@"ConfigurationService\Operation", @"Configuration_system_setting.zip"))
                                            {
                                                // Password.dat in tmpOperationDir marks a pending password
                                                // change. Password.zip is uploaded and, once that
                                                // succeeds, the marker deleted so it is sent only
                                                // once, and only on the encrypted path.
                                                if (File.Exists(tmpOperationDir + "Password.dat"))
                                                {
                                                    EP_setting_delete(@"ConfigurationService\Operation", @"Result_Password.txt");
                                                    // The marker is deleted only after a successful
                                                    // upload, so a failed upload leaves it in place for
                                                    // the next encrypted save.
                                                    if (EP_setting_upload(@"ConfigurationService\Operation", @"Password.zip"))
                                                    {
                                                        File.Delete(tmpOperationDir + "Password.dat");
                                                    }

                                                    // Removing the handler before adding it keeps
                                                    // exactly one subscription, even when saves repeat
                                                    // on the same timer; without the removal, each save
                                                    // would add another call to Timer_Tick_password per
                                                    // tick.
                                                    passwordTimer.Tick -= new EventHandler(Timer_Tick_password);
                                                    passwordTimer.Tick += new EventHandler(Timer_Tick_password);
                                                    // The timer ticks every 2 seconds; Tag is "password"
                                                    // here and "ep" on resultTimer.
                                                    passwordTimer.Interval = new TimeSpan(0, 0, 2);
                                                    passwordTimer.Tag = "password";
                                                    // timercount is shared by resultTimer and passwordTimer, and
                                                    // both reset it.
                                                    timercount = 0;
                                                    passwordTimer.Start();

                                                }

                                                // The result timer is started on every successful
                                                // upload, whether or not a password upload happened;
                                                // it uses the same remove-then-add guard.
                                                resultTimer.Tick -= new EventHandler(Timer_Tick_result);
                                                resultTimer.Tick += new EventHandler(Timer_Tick_result);
                                                resultTimer.Interval = new TimeSpan(0, 0, 2);
                                                resultTimer.Tag = "ep";
                                                timercount = 0;
                                                resultTimer.Start();

                                                // The saved message appears only after a successful
                                                // upload; a failed zip or upload shows no message on
                                                // this path.
                                                new MsgDialog2() { Owner = this, msgDialog2 = { Content = this.Resources["str_EPsettingSaved"] } }.ShowDialog();
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // This repeats the encrypted path with an empty password and
                                    // without the password upload, so Password.dat stays in
                                    // tmpOperationDir.
                                    if (Zip_fromFile(tmpOperationDir + "Configuration_system_setting.dat", "Configuration_system_setting.zip", ""))
                                    {
                                        File.Delete(tmpOperationDir + "Configuration_system_setting.dat");

                                        EP_setting_delete(@"ConfigurationService\Operation", @"Result_Configuration_system_setting.txt");
                                        if (EP_setting_upload(@"ConfigurationService\Operation", @"Configuration_system_setting.zip"))
                                        {

                                            resultTimer.Tick -= new EventHandler(Timer_Tick_result);
                                            resultTimer.Tick += new EventHandler(Timer_Tick_result);
                                            resultTimer.Interval = new TimeSpan(0, 0, 2);
                                            resultTimer.Tag = "ep";
                                            timercount = 0;
                                            resultTimer.Start();

                                            new MsgDialog2() { Owner = this, msgDialog2 = { Content = this.Resources["str_EPsettingSaved"] } }.ShowDialog();
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // This is also reached when CheckEPdevice returns text without
                                // "EP-".
                                new MsgDialog2() { Owner = this, msgDialog2 = { Content = this.Resources["str_connectError"] } }.ShowDialog();
                            }
                            break;
                        case (int)device_type.folder:
                            // The plain .dat is written to the chosen path, zipped, and then
                            // deleted, so only the zip remains once zipping succeeds. If the
                            // encryption dialog is cancelled or zipping fails, the plain .dat
                            // stays in the folder.
                            SaveFileDialog saveFileDialog = new SaveFileDialog();
                            saveFileDialog.FileName = "Configuration_system_setting.dat";
                            saveFileDialog.Filter = "ePoster Setting file (Configuration_system_setting.dat)|Configuration_system_setting.dat";
                            saveFileDialog.Title = "保存先を選択してください (Select saving path.)";
                            dialogResult = saveFileDialog.ShowDialog();

                            if (dialogResult == true)
                            {
                                // The encryption dialog is shown only after the .dat has been
                                // written.
                                js.Output(jsontext, saveFileDialog.FileName, false);

                                if (encrypt_status == 1)
                                {
                                    var encdialog = new EncryptControl() { Owner = this };
                                    dialogResult = encdialog.ShowDialog();
                                    if (dialogResult == true && Zip_fromFile(saveFileDialog.FileName, "Configuration_system_setting.zip", encryptKey))
                                    {
                                        if (File.Exists(tmpOperationDir + "Password.dat"))
                                        {
                                            // Password.zip is copied beside the chosen file,
                                            // replacing any earlier copy, and the marker is
                                            // cleared just as after an upload.
                                            File.Copy(tmpOperationDir + "Password.zip", System.IO.Path.GetDirectoryName(saveFileDialog.FileName) + @"\Password.zip", true);
                                            File.Delete(tmpOperationDir + "Password.dat");
                                        }
                                        new MsgDialog2() { Owner = this, msgDialog2 = { Content = this.Resources["str_EPsettingSaved"] } }.ShowDialog();

                                        // The plain .dat is deleted only after the success message
                                        // has been closed.
                                        File.Delete(saveFileDialog.FileName);
                                    }
                                }
                                else
                                {
                                    if (Zip_fromFile(saveFileDialog.FileName, "Configuration_system_setting.zip", ""))
                                    {
                                        new MsgDialog2() { Owner = this, msgDialog2 = { Content = this.Resources["str_EPsettingSaved"] } }.ShowDialog();

                                        File.Delete(saveFileDialog.FileName);
                                    }
                                }
                            }
                            break;
                    }
                }
            }
            catch
            {
                new MsgDialog2() { Owner = this, msgDialog2 = { Content = this.Resources["str_Exception_error"] } }.ShowDialog();
            }
        }
        /// <summary>
        /// Adds the culture's string dictionary to MergedDictionaries. Later dictionaries win
        /// lookups, so the newest language takes effect. Dictionaries are only ever added, so each
        /// change makes the list longer.
        /// </summary>
        private void SetLanguage(string cultureCode)
        {
            ResourceDictionary dictionary = new ResourceDictionary();
            dictionary.Source = new Uri("Resources/StringResource." + cultureCode + ".xaml", UriKind.Relative);
            this.Resources.MergedDictionaries.Add(dictionary);
        }

        private void EPsetting_Language_tool_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // lang_code is indexed by the tool list's SelectedIndex; entries 0 and 1 are both
            // "en".
            string[] lang_code = { "en", "en", "ja", "de", "fr", "es" };
            try
            {
                // Index 0 is moved to 1, which raises this handler again with index 1, so entry 0
                // is never applied directly. Any exception, such as an index of -1 or above 5, is
                // ignored.
                if (EPsetting_Language_tool.SelectedIndex == 0)
                {
                    EPsetting_Language_tool.SelectedIndex = 1;
                }
                else
                {
                    SetLanguage(lang_code[EPsetting_Language_tool.SelectedIndex]);
                    tool_language = EPsetting_Language_tool.SelectedIndex;
                    // The index, not the code, is saved to inifile. It is copied into the panel
                    // language list as well, so both lists must keep the same item order.
                    WriteValueString("SETTINGS", "Language", EPsetting_Language_tool.SelectedIndex.ToString(), inifile);

                    EPsetting_Language.SelectedIndex = EPsetting_Language_tool.SelectedIndex;
                }
            }
            catch { }
        }

        private void EPsetting_Language_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Index 0 counts as no choice and is moved to 1 (en-US).
                if (EPsetting_Language.SelectedIndex == 0)
                {
                    EPsetting_Language.SelectedIndex = 1;
                }
            }
            catch { }
        }
        /// <summary>
        /// Uses the first ready removable drive: it shows its label and root, then loads the status
        /// file. Settings_info.zip is preferred, with system_setting_info.dat as the fallback.
        /// encryptKey is reset to empty first. If there is no ready removable drive, no message is
        /// shown and the method returns false.
        /// </summary>
        private bool EP_status_loadFromUSB()
        {
            var result = false;
            encryptKey = "";
            try
            {
                var drives = DriveInfo.GetDrives();
                foreach (var drive in drives)
                {
                    if (drive.DriveType == DriveType.Removable && drive.IsReady)
                    {
                        var path = drive.RootDirectory.FullName;

                        // The trailing backslash is cut from the root, so "E:\" shows as "E:".
                        EP_setting_path.Text = drive.VolumeLabel + " (" + path.Substring(0, path.Length - 1) + ")";
                        EP_setting_path.Foreground = new SolidColorBrush(Colors.Black);

                        var settingfile = drive.RootDirectory.FullName + @"\ConfigurationService\Operation\Settings_info.zip";
                        if(!File.Exists(settingfile))
                            settingfile = drive.RootDirectory.FullName + @"\ConfigurationService\Operation\system_setting_info.dat"; //互換性

                        // EPsetting_path records the file that was chosen even when loading it
                        // fails.
                        EPsetting_path = settingfile;

                        if (GetStatus_SettingsData_fromFile(settingfile))
                        {
                            new MsgDialog2() { Owner = this, msgDialog2 = { Content = this.Resources["str_load_settingCompleted"] } }.ShowDialog();
                            result = true;
                        }
                        else
                        {
                            new MsgDialog2() { Owner = this, msgDialog2 = { Content = this.Resources["str_load_settingFailed"] } }.ShowDialog();
                        }
                        // The loop stops after the first ready removable drive, whether or not
                        // loading succeeded.
                        break;
                    }
                }
            }
            catch
            {
                new MsgDialog2() { Owner = this, msgDialog2 = { Content = this.Resources["str_load_settingFailed"] } }.ShowDialog();
            }
            return result;
        }
        /// <summary>
        /// Loads settings from the first ready removable drive, preferring
        /// Configuration_system_setting.zip and falling back to the .dat. encryptKey is reset
        /// first, so GetSettingsData_fromFile starts from an empty stored key after its no-password
        /// attempt. If there is no ready removable drive, no message is shown and the method
        /// returns false.
        /// </summary>
        private bool EP_setting_loadFromUSB()
        {
            var result = false;
            encryptKey = "";
            try
            {
                var drives = DriveInfo.GetDrives();
                foreach (var drive in drives)
                {
                    if (drive.DriveType == DriveType.Removable && drive.IsReady)
                    {
                        var path = drive.RootDirectory.FullName;

                        EP_setting_path.Text = drive.VolumeLabel + " (" + path.Substring(0, path.Length - 1) + ")";
                        EP_setting_path.Foreground = new SolidColorBrush(Colors.Black);

                        var settingfile = drive.RootDirectory.FullName + @"\ConfigurationService\Operation\Configuration_system_setting.zip";

                        if (!File.Exists(settingfile))
                            settingfile = drive.RootDirectory.FullName + @"\ConfigurationService\Operation\Configuration_system_setting.dat"; //互換性

                        EPsetting_path = settingfile;

                        // GetSettingsData_fromFile fills the page controls; its false result
                        // covers a missing file as well as a parse failure, and both show the same
                        // message.
                        if (GetSettingsData_fromFile(settingfile))
                        {
                            new MsgDialog2() { Owner = this, msgDialog2 = { Content = this.Resources["str_load_settingCompleted"] } }.ShowDialog();
                            result = true;
                        }
                        else
                        {
                            new MsgDialog2() { Owner = this, msgDialog2 = { Content = this.Resources["str_load_settingFailed"] } }.ShowDialog();
                        }
                        break;
                    }
                }
            }
            catch
            {
                new MsgDialog2() { Owner = this, msgDialog2 = { Content = this.Resources["str_load_settingFailed"] } }.ShowDialog();
            }
            return result;
        }
        /// <summary>
        /// Serializes ep_set again, writes the .dat into foldername on the first removable drive,
        /// zips it, and deletes the .dat after a successful zip. With encrypt set, encryptKey
        /// protects the zip and any pending Password.zip is copied beside it. The zip name is fixed
        /// whatever filename is passed.
        /// </summary>
        private void EP_setting_saveToUSB(string foldername, string filename, bool encrypt)
        {
            try
            {
                JsonCreator js = new JsonCreator();
                var output = js.Create(ep_set);

                var drives = DriveInfo.GetDrives();
                foreach (var drive in drives)
                {
                    // Only the first removable drive is used, and readiness is not checked here.
                    // Any exception shows the failure message.
                    if (drive.DriveType == DriveType.Removable)
                    {
                        // The folder is created when missing, so a new stick gets the expected
                        // layout.
                        var dirpath = drive.RootDirectory.FullName + @"\" + foldername;
                        if (!Directory.Exists(dirpath))
                            Directory.CreateDirectory(dirpath);

                        var filepath = dirpath + @"\" + filename;

                        // Every filepath here contains a backslash, so in practice the test
                        // depends only on filename containing ".dat".
                        if (filepath.Contains(@"\") && filepath.Contains(".dat"))
                        {
                            js.Output(output, filepath, false);

                            if (encrypt)
                            {
                                if (Zip_fromFile(filepath, "Configuration_system_setting.zip", encryptKey))
                                {

                                    // If zipping fails, the .dat stays on the drive and no message
                                    // is shown.
                                    File.Delete(filepath);
                                    if (File.Exists(tmpOperationDir + "Password.dat"))
                                    {
                                        // The pending Password.zip is copied next to the settings
                                        // zip, replacing any earlier copy, and the marker is
                                        // cleared.
                                        File.Copy(tmpOperationDir + "Password.zip", dirpath + @"\Password.zip", true);
                                        File.Delete(tmpOperationDir + "Password.dat");
                                    }
                                    new MsgDialog2() { Owner = this, msgDialog2 = { Content = this.Resources["str_savetoUSB_Completed"] } }.ShowDialog();
                                }
                            }
                            else
                            {
                                if (Zip_fromFile(filepath, "Configuration_system_setting.zip",""))
                                {
                                    File.Delete(filepath);
                                    new MsgDialog2() { Owner = this, msgDialog2 = { Content = this.Resources["str_savetoUSB_Completed"] } }.ShowDialog();
                                }
                            }
                        }
                        else
                        {
                            // This is reached when filename lacks ".dat"; nothing is written.
                            new MsgDialog2() { Owner = this, msgDialog2 = { Content = this.Resources["str_savetoUSB_Failed"] } }.ShowDialog();

                        }
                        break;
                    }
                }
            }
            catch
            {
                new MsgDialog2() { Owner = this, msgDialog2 = { Content = this.Resources["str_savetoUSB_Failed"] } }.ShowDialog();
            }
        }

        /// <summary>
        /// Security index 3 turns the 802.1X switch on and shows its panel; any other index turns
        /// the switch off and hides the panel, leaving the switch enabled. The authentication
        /// choice comes from the loaded ep_set, not from the 802.1X combo. EAP-TLS enables the
        /// certificate and key-password controls and disables the user password, and every other
        /// method does the opposite, just as EPsetting_WiFi_802_auth_changed does.
        /// </summary>
        private void EPsetting_WiFiSecurity_changed(object sender, SelectionChangedEventArgs e)
        {
            if (EPsetting_WiFiSecurity.SelectedIndex == 3)
            {
                EPsetting_WiFi_802_Enable.IsOn = true;
                EPsetting_WiFi_802_items.Visibility = Visibility.Visible;

                if (ep_set.WiFiSetting.WiFi_802_Auth == "EAP-TLS")
                {
                    EPsetting_WiFi_802_auth.SelectedIndex = 0;
                    EPsetting_WiFi_802_PW.IsEnabled = false;
                    EPsetting_WiFi_802_PW_text.IsEnabled = false;
                    EPsetting_WiFi_802_PW_check.IsEnabled = false;
                    EPsetting_WiFi_802_status.IsEnabled = true;
                    EPsetting_WiFi_802_client_delete.IsEnabled = true;
                    EPsetting_WiFi_802_file.IsEnabled = true;
                    EPsetting_WiFi_802_key_PW.IsEnabled = true;
                    EPsetting_WiFi_802_key_PW_text.IsEnabled = true;
                    EPsetting_WiFi_802_key_PW_check.IsEnabled = true;
                    Btn_WiFi_802_client_file.IsEnabled = true;
                }
                else
                {
                    EPsetting_WiFi_802_auth.SelectedIndex = 1;
                    EPsetting_WiFi_802_PW.IsEnabled = true;
                    EPsetting_WiFi_802_PW_text.IsEnabled = true;
                    EPsetting_WiFi_802_PW_check.IsEnabled = true;
                    EPsetting_WiFi_802_status.IsEnabled = false;
                    EPsetting_WiFi_802_client_delete.IsEnabled = false;
                    EPsetting_WiFi_802_file.IsEnabled = false;
                    EPsetting_WiFi_802_key_PW.IsEnabled = false;
                    EPsetting_WiFi_802_key_PW_text.IsEnabled = false;
                    EPsetting_WiFi_802_key_PW_check.IsEnabled = false;
                    Btn_WiFi_802_client_file.IsEnabled = false;
                }                
            }
            else
            {
                EPsetting_WiFi_802_Enable.IsEnabled = true;
                EPsetting_WiFi_802_Enable.IsOn = false;
                EPsetting_WiFi_802_items.Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Fills the 802.1X controls from ep_set; authentication index 0 is EAP-TLS and any other
        /// value selects 1. Switches count only "on" as on.
        /// </summary>
        private void Btn_WiFi_802_load()
        {
            if (ep_set.WiFiSetting.WiFi_802_Auth == "EAP-TLS")
            {
                EPsetting_WiFi_802_auth.SelectedIndex = 0;
            }
            else
            {
                EPsetting_WiFi_802_auth.SelectedIndex = 1;
            }
            EPsetting_WiFi_802_user.Text = ep_set.WiFiSetting.WiFi_802_User;
            EPsetting_WiFi_802_PW.Password = ep_set.WiFiSetting.WiFi_802_PW;
            // Status and dates are the panel's report; they are shown only and never saved.
            EPsetting_WiFi_802_status.Content = ep_set.WiFiSetting.WiFi_802_Status;
            // Shown as "from - to", so two empty dates display as " - ".
            EPsetting_WiFi_802_statusDate.Content = ep_set.WiFiSetting.WiFi_802_Valid_Date_From + " - " + ep_set.WiFiSetting.WiFi_802_Valid_Date_To;
            if (ep_set.WiFiSetting.WiFi_802_Delete == "on")
            {
                EPsetting_WiFi_802_client_delete.IsOn = true;
            }
            else
            {
                EPsetting_WiFi_802_client_delete.IsOn = false;
            }
            // Certificate boxes are cleared rather than filled, because ep_set holds certificate
            // contents, not paths. An empty box makes the next save send no certificate unless a
            // file is picked again.
            EPsetting_WiFi_802_file.Text = "";
            EPsetting_WiFi_802_key_PW.Password = ep_set.WiFiSetting.WiFi_802_Key_PW;
            if (ep_set.WiFiSetting.WiFi_802_Server_Enable == "on")
            {
                EPsetting_WiFi_802_server_Enable.IsOn = true;
            }
            else
            {
                EPsetting_WiFi_802_server_Enable.IsOn = false;
            }
            EPsetting_WiFi_802_server_domain.Text = ep_set.WiFiSetting.WiFi_802_Server_Domain;
            EPsetting_WiFi_802_server_status.Content = ep_set.WiFiSetting.WiFi_802_Server_Status;
            EPsetting_WiFi_802_server_statusDate.Content = ep_set.WiFiSetting.WiFi_802_Server_Valid_Date_From + " - " + ep_set.WiFiSetting.WiFi_802_Server_Valid_Date_To;
            if (ep_set.WiFiSetting.WiFi_802_Server_Delete == "on")
            {
                EPsetting_WiFi_802_server_delete.IsOn = true;
            }
            else
            {
                EPsetting_WiFi_802_server_delete.IsOn = false;
            }
            EPsetting_WiFi_802_server_file.Text = "";
        }
        /// <summary>
        /// Writes the 802.1X fields only while the 802.1X switch is on; when it is off, every
        /// 802.1X value in ep_set stays as loaded. Authentication is taken from the combo's Text,
        /// so the stored value is whatever the selected item shows.
        /// </summary>
        private void Btn_WiFi_802_save()
        {
            if (EPsetting_WiFi_802_Enable.IsOn == true)
            {
                ep_set.WiFiSetting.WiFi_802_Auth = EPsetting_WiFi_802_auth.Text;
                ep_set.WiFiSetting.WiFi_802_User = EPsetting_WiFi_802_user.Text;
                ep_set.WiFiSetting.WiFi_802_PW = EPsetting_WiFi_802_PW.Password;
                if (EPsetting_WiFi_802_client_delete.IsOn == true)
                {
                    ep_set.WiFiSetting.WiFi_802_Delete = "on";
                }
                else
                {
                    ep_set.WiFiSetting.WiFi_802_Delete = "off";
                }
                // The certificate travels inside the settings file as base64; an empty box sends
                // no certificate.
                if (EPsetting_WiFi_802_file.Text.Length != 0)
                {
                    // ReadAllBytes throws if the chosen path no longer exists, which aborts the
                    // whole save through the caller's catch.
                    ep_set.WiFiSetting.WiFi_802_KeyFile = Convert.ToBase64String(File.ReadAllBytes(EPsetting_WiFi_802_file.Text));
                }
                else
                {
                    ep_set.WiFiSetting.WiFi_802_KeyFile = "";
                }
                ep_set.WiFiSetting.WiFi_802_Key_PW = EPsetting_WiFi_802_key_PW.Password;
                if (EPsetting_WiFi_802_server_Enable.IsOn == true)
                {
                    ep_set.WiFiSetting.WiFi_802_Server_Enable = "on";
                }
                else
                {
                    ep_set.WiFiSetting.WiFi_802_Server_Enable = "off";
                }
                ep_set.WiFiSetting.WiFi_802_Server_Domain = EPsetting_WiFi_802_server_domain.Text;
                if (EPsetting_WiFi_802_server_delete.IsOn == true)
                {
                    ep_set.WiFiSetting.WiFi_802_Server_Delete = "on";
                }
                else
                {
                    ep_set.WiFiSetting.WiFi_802_Server_Delete = "off";
                }
                if (EPsetting_WiFi_802_server_file.Text.Length != 0)
                {
                    // The CA certificate is handled like the client one: the whole file is read
                    // and stored as base64, and an empty box stores an empty string.
                    ep_set.WiFiSetting.WiFi_802_Server_KeyFile = Convert.ToBase64String(File.ReadAllBytes(EPsetting_WiFi_802_server_file.Text));
                }
                else
                {
                    ep_set.WiFiSetting.WiFi_802_Server_KeyFile = "";
                }
            }
        }
        /// <summary>
        /// Off collapses the panel so it takes no layout space, unlike the Hidden used by
        /// EPsetting_WiFiSecurity_changed.
        /// </summary>
        private void EPsetting_WiFi_802_Enable_Checked(object sender, RoutedEventArgs e)
        {
            if (EPsetting_WiFi_802_Enable.IsOn == true)
            {
                EPsetting_WiFi_802_items.Visibility = Visibility.Visible;
            }
            else
            {
                EPsetting_WiFi_802_items.Visibility = Visibility.Collapsed;
            }
        }
        private void EPsetting_WiFi_802_auth_changed(object sender, SelectionChangedEventArgs e)
        {
            // Same split as EPsetting_WiFiSecurity_changed, taken from the current entry.
            if (EPsetting_WiFi_802_auth.SelectedIndex == 0)
            {
                EPsetting_WiFi_802_PW.IsEnabled = false;
                EPsetting_WiFi_802_PW_text.IsEnabled = false;
                EPsetting_WiFi_802_PW_check.IsEnabled = false;
                EPsetting_WiFi_802_status.IsEnabled = true;
                EPsetting_WiFi_802_client_delete.IsEnabled = true;
                EPsetting_WiFi_802_file.IsEnabled = true;
                EPsetting_WiFi_802_key_PW.IsEnabled = true;
                EPsetting_WiFi_802_key_PW_text.IsEnabled = true;
                EPsetting_WiFi_802_key_PW_check.IsEnabled = true;
                Btn_WiFi_802_client_file.IsEnabled = true;
            }
            else
            {
                EPsetting_WiFi_802_PW.IsEnabled = true;
                EPsetting_WiFi_802_PW_text.IsEnabled = true;
                EPsetting_WiFi_802_PW_check.IsEnabled = true;
                EPsetting_WiFi_802_status.IsEnabled = false;
                EPsetting_WiFi_802_client_delete.IsEnabled = false;
                EPsetting_WiFi_802_file.IsEnabled = false;
                EPsetting_WiFi_802_key_PW.IsEnabled = false;
                EPsetting_WiFi_802_key_PW_text.IsEnabled = false;
                EPsetting_WiFi_802_key_PW_check.IsEnabled = false;
                Btn_WiFi_802_client_file.IsEnabled = false;
            }
        }
        /// <summary>
        /// This uses the same one-time copy as the Wi-Fi password view: the text is taken when the
        /// box is checked.
        /// </summary>
        private void EPsetting_WiFi_802_client_PW_checked(object sender, RoutedEventArgs e)
        {
            if (EPsetting_WiFi_802_PW_check.IsChecked == true)
            {
                EPsetting_WiFi_802_PW_text.Visibility = Visibility.Visible;
                EPsetting_WiFi_802_PW_text.Text = EPsetting_WiFi_802_PW.Password;
            }
            else
            {
                EPsetting_WiFi_802_PW_text.Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// The key password view uses the same one-time copy.
        /// </summary>
        private void EPsetting_WiFi_802_key_PW_checked(object sender, RoutedEventArgs e)
        {
            if (EPsetting_WiFi_802_key_PW_check.IsChecked == true)
            {
                EPsetting_WiFi_802_key_PW_text.Visibility = Visibility.Visible;
                EPsetting_WiFi_802_key_PW_text.Text = EPsetting_WiFi_802_key_PW.Password;
            }
            else
            {
                EPsetting_WiFi_802_key_PW_text.Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Marking the client certificate for deletion disables choosing a new file and its key
        /// password. EPsetting_WiFi_802_auth_changed sets these same controls without reading this
        /// switch.
        /// </summary>
        private void EPsetting_WiFi_802_delete_client_Checked(object sender, RoutedEventArgs e)
        {
            if (EPsetting_WiFi_802_client_delete.IsOn == true)
            {
                Btn_WiFi_802_client_file.IsEnabled = false;
                EPsetting_WiFi_802_file.IsEnabled = false;
                EPsetting_WiFi_802_key_PW.IsEnabled = false;
                EPsetting_WiFi_802_key_PW_text.IsEnabled = false;
                EPsetting_WiFi_802_key_PW_check.IsEnabled = false;
            }
            else
            {
                Btn_WiFi_802_client_file.IsEnabled = true;
                EPsetting_WiFi_802_file.IsEnabled = true;
                EPsetting_WiFi_802_key_PW.IsEnabled = true;
                EPsetting_WiFi_802_key_PW_text.IsEnabled = true;
                EPsetting_WiFi_802_key_PW_check.IsEnabled = true;
            }
        }
        /// <summary>
        /// The server certificate controls follow this switch; the status labels are enabled and
        /// disabled with them even though they only display values.
        /// </summary>
        private void EPsetting_WiFi_802_server_Enable_Checked(object sender, RoutedEventArgs e)
        {
            if (EPsetting_WiFi_802_server_Enable.IsOn == true)
            {
                EPsetting_WiFi_802_server_status.IsEnabled = true;
                EPsetting_WiFi_802_server_statusDate.IsEnabled = true;
                EPsetting_WiFi_802_server_delete.IsEnabled = true;
                Btn_WiFi_802_server_file.IsEnabled = true;
                EPsetting_WiFi_802_server_file.IsEnabled = true;
                EPsetting_WiFi_802_server_domain.IsEnabled = true;
            }
            else
            {
                EPsetting_WiFi_802_server_status.IsEnabled = false;
                EPsetting_WiFi_802_server_statusDate.IsEnabled = false;
                EPsetting_WiFi_802_server_delete.IsEnabled = false;
                Btn_WiFi_802_server_file.IsEnabled = false;
                EPsetting_WiFi_802_server_file.IsEnabled = false;
                EPsetting_WiFi_802_server_domain.IsEnabled = false;
            }
        }
        /// <summary>
        /// Marking the server certificate for deletion disables choosing a new one;
        /// EPsetting_WiFi_802_server_Enable_Checked re-enables both without reading this switch.
        /// </summary>
        private void EPsetting_WiFi_802_delete_server_Checked(object sender, RoutedEventArgs e)
        {
            if (EPsetting_WiFi_802_server_delete.IsOn == true)
            {
                Btn_WiFi_802_server_file.IsEnabled = false;
                EPsetting_WiFi_802_server_file.IsEnabled = false;
            }
            else
            {
                Btn_WiFi_802_server_file.IsEnabled = true;
                EPsetting_WiFi_802_server_file.IsEnabled = true;
            }
        }
        /// <summary>
        /// Stores only the chosen path; Btn_WiFi_802_save reads the file into base64 at save time.
        /// Errors are logged, and the box keeps its earlier text.
        /// </summary>
        private void Btn_WiFi_802_Add_file_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
                openFileDialog.Filter = "Client certificate (*.p12;*.pfx)|*.p12;*.pfx|All files (*.*)|*.*";
                openFileDialog.Title = "ファイルを選択 (Select file.)";
                if (openFileDialog.ShowDialog() == true)
                {
                    EPsetting_WiFi_802_file.Text = openFileDialog.FileName;
                }
            }
            catch (Exception)
            {
                Log("Btn_WiFi_802_Add_file_Click : error");
            }
        }
        /// <summary>
        /// Picks the CA certificate path in the same way; the file is read only at save time.
        /// </summary>
        private void Btn_WiFi_802_server_Add_file_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
                openFileDialog.Filter = "CA certificate (*.cer;*.crt;*.pem)|*.cer;*.crt;*.pem|All files (*.*)|*.*";
                openFileDialog.Title = "ファイルを選択 (Select file.)";
                if (openFileDialog.ShowDialog() == true)
                {
                    EPsetting_WiFi_802_server_file.Text = openFileDialog.FileName;
                }
            }
            catch (Exception)
            {
                Log("Btn_WiFi_802_server_Add_file_Click : error");
            }
        }
    }
}
