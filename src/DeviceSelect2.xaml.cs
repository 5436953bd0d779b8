/*
 * Reduced device picker offering only the E-Paper device or a folder; the choice comes back in
 * selected_device as an int of MainWindow.device_type when ShowDialog returns true, and Cancel
 * returns false. Unlike the other pickers it registers no drag handler, so the window cannot be
 * moved by clicking its body.
 */
using System.Windows;

namespace epSettingApp
{
    public partial class DeviceSelect2 : Window
    {
        public int selected_device { get; set; }

        public DeviceSelect2()
        {
            InitializeComponent();

            // MainWindow.tool_language values 0 and 1 both select English; an out-of-range value
            // is swallowed by the empty catch and the dialog keeps its built-in strings.
            string[] language_code = { "en", "en", "ja", "de", "fr", "es" };
            try
            {
                SetLanguageDialog(language_code[MainWindow.tool_language]);
            }
            catch { }
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            // E-Paperデバイスが選択されているかどうか
            if (RadioButton_EPdevice.IsChecked == true)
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
                //必ずどちらかが選択されていること
                MsgDialog2 dialog2 = new MsgDialog2();
                // Neither option is checked: an owned message box shows str_selectDevice and this
                // dialog stays open.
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
    }
}
