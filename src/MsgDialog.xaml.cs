/*
 * Yes/No confirmation window: OK returns true from ShowDialog and Cancel returns false, and the
 * caller supplies the message. Strings come from the language file chosen by
 * MainWindow.tool_language, and once that file loads the window can be dragged by its body.
 */
using System;
using System.Windows;

namespace epSettingApp
{
    public partial class MsgDialog : Window
    {
        public int selected_device { get; set; }

        public MsgDialog()
        {
            InitializeComponent();
            
            // Indices 0 and 1 both give English; a bad index or a missing file is swallowed, which
            // also skips the drag handler.
            string[] language_code = { "en", "en", "ja", "de", "fr", "es" };
            try
            {
                SetLanguageDialog(language_code[MainWindow.tool_language]);

                MouseLeftButtonDown += (sender, e) => DragMove();
            }
            catch { }
        }


        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true; // Yes（確定）の結果

            // ダイアログを閉じる
            Close();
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
