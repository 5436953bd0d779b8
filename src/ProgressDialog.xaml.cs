/*
 * Progress window with an animated GIF and a Cancel button, whose strings come from the file
 * chosen by MainWindow.tool_language. It can be shown modal or, as MainWindow does, modeless and
 * reused, and Cancel handles the two cases differently.
 */
using System;
using System.Windows;
using System.Windows.Forms;

namespace epSettingApp
{
    public partial class ProgressDialog : Window
    {
        public int selected_device { get; set; }
        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            // MainWindow's pdlg is shown modeless and reused: hide it as MainWindow does.
            // DialogResult is allowed only on a window opened with ShowDialog.
            if (!System.Windows.Interop.ComponentDispatcher.IsThreadModal)
            {
                // Collapsing rather than closing keeps the same instance alive for the next Show;
                // a closed WPF window cannot be shown again.
                Visibility = Visibility.Collapsed;
                return;
            }

            DialogResult = false; // No（キャンセル）の結果

            // ダイアログを閉じる
            Close();
        }

        public ProgressDialog()
        {
            InitializeComponent();

            string[] language_code = { "en", "en", "ja", "de", "fr", "es" };
            try
            {
                SetLanguageDialog(language_code[MainWindow.tool_language]);

                MouseLeftButtonDown += (sender, e) => DragMove();
            }
            catch { }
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

        /// <summary>
        /// Runs when the hosted WinForms control loads; it assumes the host's child is a
        /// PictureBox, and any other child makes the cast throw.
        /// </summary>
        private void WindowsFormsHost_Loaded(object sender, RoutedEventArgs e)
        {
            // GIFファイルの読み込み
            System.IO.Stream gifStream = System.Windows.Application.GetResourceStream(
                new Uri("Resources/progress.gif", UriKind.Relative)).Stream;
            // The resource stream is left open because a GDI+ image read from a stream needs that
            // stream for its whole lifetime, which the GIF animation relies on.
            System.Drawing.Image myImage = System.Drawing.Image.FromStream(gifStream);

            // PictureBoxにロードしたGIFファイルをセット
            ((PictureBox)((System.Windows.Forms.Integration.WindowsFormsHost)sender).Child).Image = myImage;
        }
    }
}
