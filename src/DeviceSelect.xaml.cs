/*
 * Modal picker that lets the user choose a USB drive, an E-Paper device or a folder, and hands the
 * choice back in selected_device as an int cast of MainWindow.device_type. The caller reads
 * selected_device only when ShowDialog returns true; Cancel returns false and leaves it at 0. Two
 * static helpers probe the machine for a ready removable drive and for a portable device with a
 * friendly name, and return an empty string when none is found.
 */
using System.Windows;
using System.IO;

namespace epSettingApp
{
    public partial class DeviceSelect : Window
    {
        public int selected_device { get; set; }

        public DeviceSelect()
        {
            InitializeComponent();

            // Indexed by MainWindow.tool_language, so values 0 and 1 both load English; an index
            // outside 0 to 5 throws, the empty catch swallows it, and the window keeps only its
            // built-in resources.
            string[] language_code = { "en", "en", "ja", "de", "fr", "es" };
            try
            {
                SetLanguageDialog(language_code[MainWindow.tool_language]);
                // Added after the language load inside the same try, so if loading fails the
                // window cannot be dragged either.
                MouseLeftButtonDown += (sender, e) => DragMove();
            }
            catch { }
        }


        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            // Usbメモリが選択されているかどうか
            if (RadioButton_USBmemory.IsChecked == true)
            {
                // The radio buttons are tested in this order and the first checked one wins.
                selected_device = (int)MainWindow.device_type.USB;
                DialogResult = true;

                // ダイアログを閉じる
                Close();
            }
            // E-Paperデバイスが選択されているかどうか
            else if (RadioButton_EPdevice.IsChecked == true)
            {
                selected_device = (int)MainWindow.device_type.epDevice;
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
                //必ずどれかが選択されていること
                MsgDialog2 dialog2 = new MsgDialog2();
                dialog2.Owner = this;
                // Looked up in the merged language dictionary; the picker stays open so the user
                // can choose again.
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

            // Every ready removable drive overwrites the result, so with two drives the last one
            // in GetDrives order is returned, e.g. "Removable : DATA ( E:\ ) "; with none the
            // result is "".
            foreach (var d in drives)
            {
                // USBとして認識されるドライブタイプ(取り外し可能)
                if (d.DriveType == DriveType.Removable)
                {
                    // ドライブが使用可能かどうか
                    if (d.IsReady == true)
                    {
                        // ドライブタイプ + ボリュームラベル + ルートディレクトリ
                        usbDevice = d.DriveType + " : " + d.VolumeLabel + " ( " + d.RootDirectory.FullName + " ) ";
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

                // Exceptions from Refresh, Connect or Disconnect are caught below, and whatever
                // name was already stored, or "", is returned; a device with an empty FriendlyName
                // never changes the result.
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
