/*
 * Three modal WPF dialogs manage the key that MainWindow keeps in its static encryptKey as a
 * SHA-256 string. EncryptControl takes a key of at least four characters, stores its hash in
 * encryptKey, and can open EncryptControlChange or EncryptControlNew; it closes with success when
 * either child succeeds. Those two write the new key's hash to Password.dat in the tmp folder
 * beside the entry assembly. They pass that file to MainWindow.Zip_fromFile with whatever key is
 * held at that moment, then replace encryptKey with the new hash. Each dialog merges a string
 * dictionary chosen by MainWindow.tool_language and shows MsgDialog2 for each rejected input.
 */
using System;
using System.Windows;
using System.Text;
using System.IO;
using System.Windows.Controls;
using System.Reflection;
using Ionic.Zip;
using System.Security.Cryptography;
using System.Windows.Media;

namespace epSettingApp
{
    /// <summary>
    /// EncryptControlNew.xaml の相互作用ロジック
    /// </summary>
    public partial class EncryptControlNew : Window
    {
        string input_text1 = "";
        /// <summary>
        /// The new key and its repeat are held in input_text2 and input_text3, refreshed from the
        /// password boxes on each OK press.
        /// </summary>
        string input_text2 = "";
        string input_text3 = "";

        public EncryptControlNew()
        {
            InitializeComponent();
            // Indexed by MainWindow.tool_language; indexes 0 and 1 both map to English, so for
            // example index 2 loads StringResource.ja.xaml.
            string[] cultureCode = { "en", "en", "ja", "de", "fr", "es" };
            // An index outside 0..5 throws here and is swallowed. That also skips the DragMove
            // hookup, so the window then has no merged string dictionary and is not made
            // draggable.
            try
            {
                SetLanguageDialog(cultureCode[MainWindow.tool_language]);
                // Make window movable
                this.MouseLeftButtonDown += (sender, e) => DragMove();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Checks run in order: first the new key must have at least four characters ("abc" is
        /// rejected, "abcd" passes), then both entries must be equal. Only then is the hash
        /// written, zipped and stored; on any rejection the dialog stays open.
        /// </summary>
        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            input_text2 = pw_Input2.Password;
            input_text3 = pw_Input3.Password;

            if (input_text2.Length >= 4)
            {
                if (input_text2 != input_text3)
                {
                    MsgDialog2 msgDialog = new MsgDialog2
                    {
                        Owner = this,
                        msgDialog2 = { Content = this.Resources["str_key_nomatch"] }
                    };
                    msgDialog.ShowDialog();
                }

                else {

                    // The key is cleared before zipping, so Zip_fromFile receives an empty string
                    // as the key for this archive.
                    MainWindow.encryptKey = "";
                    string hash_text2 = MainWindow.CalcSHA256(input_text2);
                    // The file lives in tmp\ConfigurationService\Operation next to the running
                    // executable. It is overwritten (append is false) with one line: the hex hash
                    // plus a newline.
                    string p = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + @"\tmp\ConfigurationService\Operation\" + "Password.dat";
                    using (StreamWriter s = new StreamWriter(p, false, Encoding.UTF8)){
                        s.WriteLine(hash_text2);
                    }

                    // The success message appears only when Zip_fromFile reports true; the key
                    // update and close below happen either way.
                    if (MainWindow.Zip_fromFile(p, "Password.zip", MainWindow.encryptKey))
                        {
                            MsgDialog2 msgDialog = new MsgDialog2
                            {
                                Owner = this,
                                msgDialog2 = { Content = this.Resources["str_key_new"] }
                            };
                            msgDialog.ShowDialog();
                        }

                        // From here on, encryptKey holds the SHA-256 of the new key, the same form
                        // EncryptControl stores for an entered key.
                        MainWindow.encryptKey = hash_text2;
                        DialogResult = true;
                        Close();
                }
            }
            else
            {
                MsgDialog2 msgDialog = new MsgDialog2
                {
                    Owner = this,
                    msgDialog2 = { Content = this.Resources["str_key_error"] }
                };
                msgDialog.ShowDialog();
            }
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
        /// <summary>
        /// Merges StringResource.&lt;code&gt;.xaml as a relative resource so keys such as
        /// str_key_error resolve through this.Resources; the message lookups in the OK handler rely
        /// on this having run.
        /// </summary>
        private void SetLanguageDialog(string cultureCode)
        {
            var dict = new ResourceDictionary();
            dict.Source = new Uri("Resources/StringResource." + cultureCode + ".xaml", UriKind.Relative);
            this.Resources.MergedDictionaries.Add(dict);
        }
    }

    public partial class EncryptControlChange : Window
    {
        string input_text1 = "";
        string input_text2 = "";
        string input_text3 = "";

        public EncryptControlChange()
        {
            InitializeComponent();
            string[] cultureCode = { "en", "en", "ja", "de", "fr", "es" };
            try
            {
                SetLanguageDialog(cultureCode[MainWindow.tool_language]);
                // Make window movable
                this.MouseLeftButtonDown += (sender, e) => DragMove();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Checks the current key first, then the new key's length and repeat. The length rule and
        /// file steps match EncryptControlNew; only the key handed to Zip_fromFile differs.
        /// </summary>
        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            input_text1 = pw_Input1.Password;
            input_text2 = pw_Input2.Password;
            input_text3 = pw_Input3.Password;

            // When no key is set yet (encryptKey is empty), the current-key entry is not checked;
            // otherwise its SHA-256 must equal the stored hash.
            if (MainWindow.encryptKey != "" && MainWindow.encryptKey != MainWindow.CalcSHA256(input_text1)) {
                MsgDialog2 msgDialog = new MsgDialog2
                {
                    Owner = this,
                    msgDialog2 = { Content = this.Resources["str_key_current_nomatch"] }
                };
                msgDialog.ShowDialog();
            }
            else if (input_text2.Length >= 4) {
                if (input_text2 != input_text3)
                {
                    MsgDialog2 msgDialog = new MsgDialog2
                    {
                        Owner = this,
                        msgDialog2 = { Content = this.Resources["str_key_nomatch"] }
                    };
                    msgDialog.ShowDialog();
                }

                else
                {
                    // This leaves encryptKey as the hash of the entered current key, or of
                    // whatever was typed when no key was set. That value becomes the archive key
                    // below.
                    MainWindow.encryptKey = MainWindow.CalcSHA256(input_text1);
                    string hash_text2 = MainWindow.CalcSHA256(input_text2);
                    string p = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + @"\tmp\ConfigurationService\Operation\" + "Password.dat";
                    using (StreamWriter s = new StreamWriter(p, false, Encoding.UTF8))
                    {
                        s.WriteLine(hash_text2);
                    }

                    if (MainWindow.Zip_fromFile(p, "Password.zip", MainWindow.encryptKey))
                    {
                        MsgDialog2 msgDialog = new MsgDialog2
                        {
                            Owner = this,
                            msgDialog2 = { Content = this.Resources["str_key_new"] }
                        };
                        msgDialog.ShowDialog();
                    }

                    // The new hash replaces the current one only after the zip attempt, so the
                    // archive is made with the old key.
                    MainWindow.encryptKey = hash_text2;
                    DialogResult = true;
                    Close();
                }
            }
            else
            {
                MsgDialog2 msgDialog = new MsgDialog2
                {
                    Owner = this,
                    msgDialog2 = { Content = this.Resources["str_key_error"] }
                };
                msgDialog.ShowDialog();
            }
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
        private void SetLanguageDialog(string cultureCode)
        {
            var dict = new ResourceDictionary();
            dict.Source = new Uri("Resources/StringResource." + cultureCode + ".xaml", UriKind.Relative);
            this.Resources.MergedDictionaries.Add(dict);
        }
    }

    public partial class EncryptControl : Window
    {
        /// <summary>
        /// Raw text of the last OK attempt, kept so GetInputText can return it after the dialog
        /// closes.
        /// </summary>
        string input_text1 = "";

        public EncryptControl()
        {
            InitializeComponent();
            string[] cultureCode = { "en", "en", "ja", "de", "fr", "es" };
            try
            {
                SetLanguageDialog(cultureCode[MainWindow.tool_language]);
                // Make window movable
                this.MouseLeftButtonDown += (sender, e) => DragMove();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns the unhashed entry from the most recent OK press, including one rejected as too
        /// short, or empty if OK was never pressed.
        /// </summary>
        public string GetInputText()
        {
            return input_text1;
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            input_text1 = pw_Input1.Password;

            // Only a key of four or more characters is accepted, and encryptKey receives its
            // SHA-256 from MainWindow.CalcSHA256 rather than the plain text.
            if (input_text1.Length >= 4) {

                MainWindow.encryptKey = MainWindow.CalcSHA256(input_text1);
                DialogResult = true;
                Close();
            }
            else
            {
                MsgDialog2 msgDialog = new MsgDialog2
                {
                    Owner = this,
                    msgDialog2 = { Content = this.Resources["str_key_error"] }
                };
                msgDialog.ShowDialog();
            }
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// A successful change also closes this dialog with true, since the child has already set
        /// encryptKey; a cancelled child leaves this dialog open.
        /// </summary>
        private void BtnChangeKey_Click(object sender, RoutedEventArgs e)
        {
            EncryptControlChange dialog = new EncryptControlChange() { Owner = this };
            // ShowDialog returns a nullable bool, which is true only when the child set
            // DialogResult to true in its OK handler.
            if ((bool)dialog.ShowDialog())
            {
                DialogResult = true;
                Close();

            }
        }

        private void BtnNewKey_Click(object sender, RoutedEventArgs e)
        {
            EncryptControlNew dialog = new EncryptControlNew() { Owner = this };
            if ((bool)dialog.ShowDialog())
            {
                DialogResult = true;
                Close();
            }
        }

        private void SetLanguageDialog(string cultureCode)
        {
            var dict = new ResourceDictionary();
            dict.Source = new Uri("Resources/StringResource." + cultureCode + ".xaml", UriKind.Relative);
            this.Resources.MergedDictionaries.Add(dict);
        }

        /// <summary>
        /// Computes the MD5 digest of the UTF-8 bytes and writes it as lowercase hex, two
        /// characters per byte, so 16 bytes give a 32-character string.
        /// </summary>
        private string CalcMd5(string srcStr)
        {
            MD5 md5 = MD5.Create();
            byte[] srcBytes = Encoding.UTF8.GetBytes(srcStr);
            byte[] md5Bytes = md5.ComputeHash(srcBytes);

            StringBuilder strBuilder = new StringBuilder();
            foreach (byte b in md5Bytes)
            {
                strBuilder.Append(b.ToString("x2"));
            }
            return strBuilder.ToString();
        }

        /// <summary>
        /// The hover handlers for both buttons switch the text between an opaque accent colour
        /// (ARGB 255, 0, 142, 166) on enter and opaque black on leave.
        /// </summary>
        private void Btn_Change_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            btn_Change.Foreground = new SolidColorBrush(Color.FromArgb(255, 0, 142, 166));
        }

        private void Btn_Change_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            btn_Change.Foreground = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
        }

        private void Btn_New_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            btn_New.Foreground = new SolidColorBrush(Color.FromArgb(255, 0, 142, 166));
        }

        private void Btn_New_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            btn_New.Foreground = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
        }
    }
}
