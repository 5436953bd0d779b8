/*
 * Holds shared static state for the main settings window: INI and log paths, temporary folders
 * under tmp beside the executable, the tool language, and brushes for tree-item buttons. It also
 * turns each page of a PDF into a PNG slide. That routine loads the PDF through Windows.Data.Pdf,
 * renders each page in memory at 300 DPI, decodes it into a WPF bitmap, writes it under
 * tmpSlideshowDir, and records the bitmap and file name in the window's lists, updating the list
 * selection and preview as pages arrive. The rest of the file declares plain property classes for
 * status, settings and configuration records, which carry data and no logic.
 */
using System;
using System.Net;
using Microsoft.Win32;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Threading.Tasks;
using System.Net.Sockets;
using MessageBox = System.Windows.MessageBox;
using System.Collections.Generic;
using System.Timers;
using System.Windows.Media;
using System.Text.Json;
using System.Runtime.InteropServices;
using System.Reflection;
using Ionic.Zlib;
using System.Windows.Forms;
using System.Windows.Media.Imaging;
using System.Security.Cryptography.X509Certificates;
using System.Net.NetworkInformation;
using System.Diagnostics.Eventing.Reader;
using Windows.System;
using Windows.Data.Pdf;
using Windows.Storage;
using Windows.Storage.Streams;
using System.Windows.Media.Animation;
using MahApps.Metro.Controls;

namespace epSettingApp
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : MetroWindow
    {
        public static string EP_SSsetting_filepath = "";
        /// <summary>
        /// Holds the most recent PDF opened by EP_SSsetting_ReadPDFtoImage; each call overwrites
        /// it.
        /// </summary>
        PdfDocument pdfDocument;

        // PdfManager.convAutoPriorityForPDF answers one of these, or 0 when it cannot tell
        public enum ConvPriority
        {
            ImageConv = 1,
            BetterImgF = 2
        }

        /// <summary>
        /// Starts with a backslash, so unless it is first combined with a directory it names a path
        /// from the root of the current drive.
        /// </summary>
        public static string inifile = "\\EPsetting.ini";
        public static string encryptKey = "";
        public static Assembly myAssembly = Assembly.GetEntryAssembly();
        /// <summary>
        /// All three tmp folders sit under the entry assembly's directory, not the working
        /// directory, which matches the tmp check App.Main makes before the window opens.
        /// </summary>
        public static string tmpRootDir = Path.GetDirectoryName(myAssembly.Location) + "\\tmp\\";
        public static string tmpSlideshowDir = Path.GetDirectoryName(myAssembly.Location) + "\\tmp\\Slideshow\\";
        public static string tmpOperationDir = Path.GetDirectoryName(myAssembly.Location) + "\\tmp\\ConfigurationService\\Operation\\";
        public static string logfile = ".\\EPsetting.log";
        /// <summary>
        /// new EP_ESsettings() leaves every list property null until it is assigned.
        /// </summary>
        public static EP_ESsettings ep_ESset = new EP_ESsettings();
        public static int startup_status = 0;
        /// <summary>
        /// Index into StartupDlg's language-code table: 0 and 1 both map to en, then 2 ja, 3 de, 4
        /// fr, 5 es, the same numbering App.Main reads from the INI Language key.
        /// </summary>
        public static int tool_language = 0;
        public static int WiFi802_support = 0;

        /// <summary>
        /// Teal background with white text marks the selected tree-item button; the normal state
        /// pairs a dark gray background with the same white text.
        /// </summary>
        private static Brush BtnTreeItem_selectedBackground = new SolidColorBrush(Color.FromArgb(255, 0, 142, 166));
        private static Brush BtnTreeItem_selectedForeground = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
        private static Brush BtnTreeItem_normalBackground = new SolidColorBrush(Color.FromArgb(255, 64, 64, 64));
        private static Brush BtnTreeItem_normalForeground = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));

        /// <summary>
        /// Renders each PDF page to PNG at 300 DPI, saves it in tmpSlideshowDir, and appends the bitmap to
        /// pdfPages and the file name to imageLists. Neither list is cleared here, so successive
        /// calls accumulate. Pages finished before a failure stay in both lists and on disk.
        /// </summary>
        private async Task EP_SSsetting_ReadPDFtoImage(string pdfName)
        {
            // This call sits outside the try, so a missing or unreadable path throws to the caller
            // instead of showing the failure dialog below.
            StorageFile file = await StorageFile.GetFileFromPathAsync(pdfName);
            try
            {
                pdfDocument = await PdfDocument.LoadFromFileAsync(file);
                if (pdfDocument != null)
                {
                    // Page indices are zero-based; the file names below add one.
                    for (uint i = 0; i < pdfDocument.PageCount; i++)
                    {
                        using (PdfPage page = pdfDocument.GetPage(i))
                        using (var stream = new InMemoryRandomAccessStream())
                        {
                            var options = new PdfPageRenderOptions();
                            // Scales the page width from 96-per-inch device-independent units to
                            // 300 DPI; a page 816 units wide (8.5 inches) renders 816 / 96 * 300 =
                            // 2550 pixels wide.
                            options.DestinationWidth = (uint)Math.Round(page.Dimensions.ArtBox.Width / 96d * 300d);
                            await page.RenderToStreamAsync(stream, options);

                            // Render output defaults to PNG, hence the PNG decoder;
                            // BitmapCacheOption.OnLoad copies the pixels up front, so the bitmap
                            // stays valid after the in-memory stream is disposed at the end of the
                            // using block.
                            BitmapSource image = new PngBitmapDecoder(stream.AsStream(), BitmapCreateOptions.None, BitmapCacheOption.OnLoad).Frames[0];
                            pdfPages.Add(image);

                            // The name keeps the source extension and adds the 1-based page
                            // number, so page 3 of talk.pdf becomes talk.pdf_3.png.
                            string fileName = Path.GetFileName(pdfName) + "_" + (i + 1).ToString() + ".png";
                            if (pdfDocument.PageCount == 1)
                            {
                                fileName = Path.GetFileName(pdfName) + "_1.png";
                            }

                            // FileMode.Create overwrites an existing file of the same name, so
                            // loading the same PDF again replaces its PNGs on disk while their
                            // names are appended to imageLists a second time.
                            using (Stream fs = new FileStream(Path.Combine(tmpSlideshowDir, fileName), FileMode.Create))
                            {
                                var encoder = new PngBitmapEncoder();
                                encoder.Frames.Add(BitmapFrame.Create(image));
                                encoder.Save(fs);

                                imageLists.Add(fileName);
                                // After the first page is added, the selection moves to that
                                // entry, which is Count - 1 at that moment; with two slides
                                // already listed, it selects index 2.
                                if (i == 0)
                                {
                                    EP_SSsetting_imageList.SelectedIndex = imageLists.Count - 1;
                                }
                                // The preview refresh uses the current rotation and selection once
                                // the second page is saved, so a one-page PDF reaches no
                                // ImageList_ImageView call in this method.
                                if (i == 1)
                                {
                                    ImageList_ImageView(EP_SSsetting_rotation.SelectedIndex, EP_SSsetting_imageList.SelectedIndex);
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                // Any failure while loading, rendering or saving lands here. The code logs the
                // path and shows a modal message, owned by this window, with the localized
                // resource text; the method then completes without rethrowing.
                Log("EP_SSsetting_ReadPDFtoImage (" + pdfName + "): error");
                MsgDialog2 msgDialog = new MsgDialog2();
                msgDialog.Owner = this;
                msgDialog.msgDialog2.Content = this.Resources["str_ReadPDFtoImage_Failed"];
                msgDialog.ShowDialog();
            }
        }
    }

    /// <summary>
    /// Status record of strings plus nested WiFi_Status and BT_Status objects, which are null until
    /// assigned.
    /// </summary>
    public class EP_Status
    {
        public string Model { get; set; }
        public string SerialNo { get; set; }
        public string panelInfo { get; set; }
        public string Storage { get; set; }
        public WiFi_Status WiFiStatus { get; set; }
        public BT_Status BTStatus { get; set; }
        public string FW_version { get; set; }
    }
    public class WiFi_Status
    {
        public string IPAddress { get; set; }
        public string Gateway { get; set; }
        public string SubnetMask { get; set; }
        public string DNS { get; set; }
        public string MacAddress { get; set; }
    }
    public class BT_Status
    {
        public string DeviceName { get; set; }
        public string MacAddress { get; set; }

    }
    /// <summary>
    /// imageCount is a separate field: nothing here keeps it equal to imageList.Count. imageList,
    /// cycleTime and scheduleTime are null until assigned.
    /// </summary>
    public class EP_SSsettings
    {
        public bool autoSlide { get; set; }
        public bool test { get; set; }
        public int interval { get; set; }
        public int rotation { get; set; }
        public int imageCount { get; set; }
        public List<string> imageList { get; set; }
        public int sleepInterval { get; set; }
        public bool sleepable { get; set; }
        public CycleTime cycleTime { get; set; }
        public ScheduleTime scheduleTime { get; set; }
    }
    /// <summary>
    /// CycleTime and ScheduleTime have the same shape: a flag and an integer value.
    /// </summary>
    public class CycleTime
    {
        /// <summary>
        /// The @ prefix lets the C# keyword checked serve as the property name; the property is
        /// still named checked.
        /// </summary>
        public bool @checked { get; set; }
        public int value { get; set; }
    }

    public class ScheduleTime
    {
        public bool @checked { get; set; }
        public int value { get; set; }
    }

    /// <summary>
    /// EP_StatusSettings repeats every property of this class and adds Status. The two share no
    /// base type, so the common fields are declared in both places.
    /// </summary>
    public class EP_Settings
    {
        public string DefaultApp { get; set; }
        public WiFi_Setting WiFiSetting { get; set; }
        public string BTSetting { get; set; }

        public string Language { get; set; }
        public string NetworkTime { get; set; }
        public string Date { get; set; }
        public string Time { get; set; }
        public string Timezone { get; set; }
        public string PowerSaveMode { get; set; }
        public string TemperetureMode { get; set; }
        public string KeyLockEnable { get; set; }
        public string USBportProhibit { get; set; }

    }
    /// <summary>
    /// Every field is a string, including the enable flags, the DHCP choice and the validity dates,
    /// so the type places no limit on their format.
    /// </summary>
    public class WiFi_Setting
    {
        public string NetworkEnable { get; set; }
        public string SSID { get; set; }
        public string Security { get; set; }
        public string PW { get; set; }
        public string DHCP { get; set; }
        public string IPAddress { get; set; }
        public string Gateway { get; set; }
        public string SubnetMask { get; set; }
        public string DNS { get; set; }
        public string WiFi_802_Auth { get; set; }
        public string WiFi_802_User { get; set; }
        public string WiFi_802_PW { get; set; }
        public string WiFi_802_Status { get; set; }
        public string WiFi_802_Valid_Date_From { get; set; }
        public string WiFi_802_Valid_Date_To { get; set; }
        public string WiFi_802_Phase2 { get; set; }
        public string WiFi_802_Delete { get; set; }
        public string WiFi_802_KeyFile { get; set; }
        public string WiFi_802_Key_PW { get; set; }
        public string WiFi_802_Server_Enable { get; set; }
        public string WiFi_802_Server_Domain { get; set; }
        public string WiFi_802_Server_Status { get; set; }
        public string WiFi_802_Server_Valid_Date_From { get; set; }
        public string WiFi_802_Server_Valid_Date_To { get; set; }
        public string WiFi_802_Server_Delete { get; set; }
        public string WiFi_802_Server_KeyFile { get; set; }
    }
    public class EP_StatusSettings
    {
        public EP_Status Status { get; set; }

        public string DefaultApp { get; set; }
        public WiFi_Setting WiFiSetting { get; set; }
        public string BTSetting { get; set; }

        public string Language { get; set; }
        public string NetworkTime { get; set; }
        public string Date { get; set; }
        public string Time { get; set; }
        public string Timezone { get; set; }
        public string PowerSaveMode { get; set; }
        public string TemperetureMode { get; set; }
        public string KeyLockEnable { get; set; }
        public string USBportProhibit { get; set; }
    }
    /// <summary>
    /// Groups seven record lists, one for each record type ending in 9; each record carries its own
    /// id string.
    /// </summary>
    public class EP_ESsettings
    {
        public List<Panelinfo9> panelinfo_9 { get; set; }

        public List<Httpserver9> httpserver_9 { get; set; }

        public List<Ftpserver9> ftpserver_9 { get; set; }

        public List<Httpclient9> httpclient_9 { get; set; }

        public List<Settingpanel9> settingpanel_9 { get; set; }

        public List<Settingterminal9> settingterminal_9 { get; set; }

        public List<Proxyserver9> proxyserver_9 { get; set; }
    }

    public class AndroidMetadata
    {
        public string locale { get; set; }
    }
    /// <summary>
    /// Port numbers here, as in the other record classes, are stored as strings.
    /// </summary>
    public class Ftpserver9
    {
        public string id { get; set; }
        public string port_no { get; set; }
        public string user { get; set; }
        public string pass { get; set; }
    }
    public class Httpclient9
    {
        public string id { get; set; }
        public string poll_cycle { get; set; }
        public string poll_start_time { get; set; }
        public string force_access { get; set; }
        public string retry_count { get; set; }
        public string retry_cycle { get; set; }
        public string poll_lowmode_enable { get; set; }
        public string poll_adjclock_enable { get; set; }
    }
    public class Httpserver9
    {
        public string id { get; set; }
        public string host_name { get; set; }
        public string port_no { get; set; }
        public string user { get; set; }
        public string pass { get; set; }
    }

    public class Panelinfo9
    {
        public string id { get; set; }
        public string deliv_mode { get; set; }
        public string save_dir { get; set; }
        public string viewer_id { get; set; }
        public string panel_name { get; set; }
        public string group_name { get; set; }
        public string comment1 { get; set; }
        public string comment2 { get; set; }
        public string comment3 { get; set; }
        public string tenant_id { get; set; }
        public string tenant_name { get; set; }
        public string usb_dialog_display { get; set; }
        public string use_player_id { get; set; }
        public string server_type { get; set; }
    }

    public class Proxyserver9
    {
        public string id { get; set; }
        public string host_name { get; set; }
        public string port_no { get; set; }
        public string user { get; set; }
        public string pass { get; set; }
    }

    public class Settingpanel9
    {
        public string id { get; set; }
        public string setpanel_host_name { get; set; }
        public string setpanel_portno { get; set; }
        public string setpanel_user { get; set; }
        public string setpanel_pass { get; set; }
        public string setpanel_strt_mon { get; set; }
        public string setpanel_end_mon { get; set; }
        public string setpanel_mon_time { get; set; }
        public string setpanel_backlight_on { get; set; }
        public string setpanel_backlight_off { get; set; }
    }

    public class Settingterminal9
    {
        public string id { get; set; }
        public string setterminal_off { get; set; }
        public string setterminal_time { get; set; }
        public string setterminal_pass { get; set; }
        public string setterminal_wakeup { get; set; }
        public string setterminal_wakeup_time { get; set; }
        public string setterminal_monitor_on { get; set; }
        public string setterminal_monitor_on_time { get; set; }
        public string setterminal_monitor_off { get; set; }
        public string setterminal_monitor_off_time { get; set; }
        public string setterminal_monitor_reboot { get; set; }
        public string setterminal_monitor_reboot_time { get; set; }
        public string setterminal_auto_start { get; set; }
        public string setterminal_display_rotation { get; set; }
    }


}
