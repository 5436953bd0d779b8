/*
 * Asks for the encryption key password; on OK with at least four characters it stores the SHA-256
 * of the text in the shared MainWindow.encryptKey and returns true. The Change button opens
 * EncryptControlChange and, if that succeeds, returns true without this dialog setting encryptKey
 * itself.
 */
using System.Windows;
using System;

namespace epSettingApp
{
    public partial class EncryptControl_unzip : Window
    {
        private string input_text1 = "";
        
        public EncryptControl_unzip()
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

        /// <summary>
        /// Returns the password last read by OK, even if it was refused as too short; before any OK
        /// it is "".
        /// </summary>
        public string GetInputText()
        {
            return input_text1;
        }
        
        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            input_text1 = pw_Input1.Password;

            // Length is counted in UTF-16 chars: "abc" is refused with str_key_error and the
            // dialog stays open, while "abcd" is accepted.
            if (input_text1.Length >= 4)
            {
                // Written before DialogResult, so the key is already set when the caller's
                // ShowDialog returns.
                MainWindow.encryptKey = MainWindow.CalcSHA256(input_text1);
                DialogResult = true;
                Close();
            }
            else
            {
                MsgDialog2 dialog2 = new MsgDialog2();
                dialog2.Owner = this;
                dialog2.msgDialog2.Content = Resources["str_key_error"] as string;
                dialog2.ShowDialog();
            }
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false; // Cancelの結果

            // ダイアログを閉じる
            Close();
        }

        private void BtnChangeKey_Click(object sender, RoutedEventArgs e)
        {
            // Owned by this dialog so it stays in front of it while modal.
            EncryptControlChange changeDialog = new EncryptControlChange();

            changeDialog.Owner = this;
            var result = changeDialog.ShowDialog();

            // The child's success is passed on, so the caller goes on with the new key.
            if (result == true)
            {
                DialogResult = true;
                Close();
            }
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
