/*
 * Single-button notice window: the caller sets Owner and msgDialog2.Content, then calls
 * ShowDialog, and OK is its only button.
 */
using System;
using System.Windows;

namespace epSettingApp
{
    public partial class MsgDialog2 : Window
    {
        public int selected_device { get; set; }

        public MsgDialog2()
        {
            InitializeComponent();
            
            // Values 0 and 1 of MainWindow.tool_language select English; a failure leaves the
            // default strings and no drag handler.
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
            // True only means the notice was acknowledged; closing the window another way makes
            // ShowDialog return false.
            DialogResult = true; // 結果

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
