/*
 * Device picker offering a USB drive or a folder, returning the choice in selected_device as an
 * int of MainWindow.device_type when ShowDialog returns true. Its static CheckUSBdevice differs
 * from the DeviceSelect version by returning only the drive root path, which a caller can use
 * directly as a folder; CheckEPdevice is the same probe for a named portable device. The window
 * registers no drag handler.
 */
using System.Windows;
using System.IO;

namespace epSettingApp
{
    public partial class DeviceSelect3 : Window
    {
        public int selected_device { get; set; }

        public DeviceSelect3()
        {
            InitializeComponent();

            // Values 0 and 1 of MainWindow.tool_language both map to English; out-of-range values
            // are caught and ignored.
            string[] language_code = { "en", "en", "ja", "de", "fr", "es" };
            try
            {
                SetLanguageDialog(language_code[MainWindow.tool_language]);
            }
            catch { }
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            // Usbメモリが選択されているかどうか
            if (RadioButton_USBmemory.IsChecked == true)
            {
                selected_device = (int)MainWindow.device_type.USB;
                DialogResult = true;

                // ダイアログを閉じる
                Close();
            }
            // フォルダが選択されているかどうか
            else if (RadioButton_folder.IsChecked == true)
            {
                selected_device = (int)MainWindow.device_type.folder;
                DialogResult = true;

                // ダイアログを閉じる
                Close();
            }
            else
            {
                // Reached when neither option is checked; the warning text comes from the merged
                // language dictionary and the picker stays open.
                MsgDialog2 dialog2 = new MsgDialog2();
                dialog2.Owner = this;
                dialog2.msgDialog2.Content = Resources["str_selectDevice"] as string;
                dialog2.ShowDialog();
            }
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false; // No（キャンセル）の結果

            // ダイアログを閉じる
            Close();
        }

        // ダイアログの言語環境を設定
        private void SetLanguageDialog(string cultureCode)
        {
            // ResourceDictionaryを作成
            ResourceDictionary resourceDictionary = new ResourceDictionary();

            // 読み込む言語ファイルを指定
            resourceDictionary.Source = new System.Uri("Resources/StringResource." + cultureCode + ".xaml", System.UriKind.Relative);

            // ダイアログにResourceDictionaryを追加
            this.Resources.MergedDictionaries.Add(resourceDictionary);
        }
        public static string CheckUSBdevice()
        {
            string usbDevice = "";

            // すべての論理ドライブの情報を取得
            DriveInfo[] drives = DriveInfo.GetDrives();

            // The last ready removable drive found overwrites earlier ones.
            foreach (var d in drives)
            {
                // USBとして認識されるドライブタイプ(取り外し可能)
                if (d.DriveType == DriveType.Removable)
                {
                    // ドライブが使用可能かどうか
                    if (d.IsReady == true)
                    {
                        // Only the root, e.g. "E:\", so with no ready removable drive the caller
                        // receives "".
                        usbDevice = d.RootDirectory.FullName;
                    }
                }
            }

            return usbDevice;
        }
        public static string CheckEPdevice()
        {
            string epDevice = "";

            try
            {
                PortableDeviceCollection devices = new PortableDeviceCollection();
                devices.Refresh();

                // Devices are opened concurrently; one with an empty FriendlyName leaves the
                // result unchanged, and any exception is caught below, so "" or an already stored
                // name is returned.
                System.Threading.Tasks.Parallel.ForEach(devices, device =>
                {
                    device.Connect();
                    if (device.FriendlyName.Length > 0)
                    {
                        epDevice = device.FriendlyName;
                    }
                    device.Disconnect();
                });
            }
            catch
            {

            }

            return epDevice;
        }
    }
}
