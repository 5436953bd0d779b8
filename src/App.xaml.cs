/*
 * Runs the settings tool as a single instance. A named system semaphore shows whether another copy
 * is already running; if so, the code shows a notice in the language read from the INI file
 * through GetValueString and exits. Otherwise it requires a tmp folder beside the executable, then
 * builds and runs the WPF application while the semaphore handle stays open.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows;

namespace epSettingApp
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Win32 INI reader: it copies the value, or lpDefault when the key or file is absent, into
        /// lpReturnedString, truncated to fit nSize characters.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("KERNEL32.DLL")]
        public static extern uint GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault, System.Text.StringBuilder lpReturnedString, uint nSize, string lpFileName);

        [STAThread]
        public static void Main()
        {
            bool createNew;

            string language = "0";
            string inifilePath = ".\\EPsetting.ini";
            // Unlike the INI path, which resolves against the current working directory, the tmp
            // folder is found next to the entry assembly.
            string dir = Path.GetDirectoryName(
             Assembly.GetEntryAssembly().Location) + @"\tmp\";

            // Only createNew is used: it is false when another process already holds a semaphore
            // with this name. The code never waits on the semaphore; the using block keeps the
            // handle, and so the name, alive until Run returns.
            using (Semaphore s = new Semaphore(1, 1, "EPsettingTool", out createNew))
            {
                if (!createNew)
                {
                    language = GetValueString("SETTINGS", "Language", inifilePath);
                    MsgDialog2 msgDialog = new MsgDialog2();
                    // A missing key yields an empty string and falls to the English default, as
                    // does any value other than 1 to 5.
                    switch (language)
                    {
                        case @"1":      //English
                            msgDialog.msgDialog2.Content = "Settings tool is already launched.";
                            break;

                        case @"2":      //Japanese
                            msgDialog.msgDialog2.Content = "ePoster設定ツールは起動しています。";
                            break;

                        case @"3":      //German
                            msgDialog.msgDialog2.Content = "Das Einstellungstool ist bereits gestartet.";
                            break;

                        case @"4":      //French
                            msgDialog.msgDialog2.Content = "L'outil de configuration est déjà lancé.";
                            break;

                        case @"5":      //Spanish
                            msgDialog.msgDialog2.Content = "La herramienta de configuración ya está iniciada.";
                            break;

                        default:      //English
                            msgDialog.msgDialog2.Content = "Settings tool is already launched.";
                            break;
                    }
                    msgDialog.ShowDialog();
                    return;
                }

                if (!Directory.Exists(dir))
                {
                    MsgDialog2 msgDialog = new MsgDialog2();
                    msgDialog.msgDialog2.Content = "[tmp] folder not exist.";
                    msgDialog.ShowDialog();
                    return;
                }

                App app = new App();
                app.InitializeComponent();
                app.Run();
            }
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // With OnExplicitShutdown, closing windows does not end the application; it runs until
            // Shutdown is called.
            this.ShutdownMode = ShutdownMode.OnExplicitShutdown;
        }

        protected override void OnExit(ExitEventArgs e)
        {
            try
            {
                base.OnExit(e);
            }
            catch (Exception ex)
            {

            }
        }

        public static string GetValueString(string section, string key, string fileName)
        {
            // Values longer than 1023 characters are cut to fit the 1024-character buffer; on any
            // exception the method returns null instead of a string.
            System.Text.StringBuilder sb = new System.Text.StringBuilder(1024);
            try
            {
                GetPrivateProfileString(section, key, "", sb, System.Convert.ToUInt32(sb.Capacity), fileName);
            }
            catch (Exception ex)
            {
                return null;
            }
            return sb.ToString();
        }
    }
}
