/*
 * Writes a JSON string to a file as UTF-8 without a byte-order mark, creating the parent folder
 * when it is missing. On request it first moves any existing file aside to a copy with a "bk_"
 * prefix in the same folder. Any exception shows the shared error dialog and returns false;
 * otherwise it returns true.
 */
using System.Text.Json;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Unicode;
using System;
using System.Windows;

namespace epSettingApp
{
    partial class JsonCreator
    {
        public bool Output(string jsonString, string outputPath, bool backupchk)
        {
            try
            {
                if (Path.GetDirectoryName(outputPath) != "" && !Directory.Exists(Path.GetDirectoryName(outputPath)))
                    Directory.CreateDirectory(Path.GetDirectoryName(outputPath));

                if (backupchk)
                {
                    var dir_name = Path.GetDirectoryName(outputPath);
                    var file_name = Path.GetFileName(outputPath);
                    if (File.Exists(outputPath))
                    {
                        // An older backup is removed first so the move below has a free target
                        // name; if that delete fails, the failure is ignored.
                        try { File.Delete(dir_name + "\\bk_" + file_name); } catch { }
                        File.Move(outputPath, dir_name + "\\bk_" + file_name);
                    }
                }

                using (var swJson = new StreamWriter(outputPath, false, new UTF8Encoding(false)))
                {
                    swJson.WriteLine(jsonString);
                }
            }
            catch (Exception)
            {
                new MsgDialog2() { Owner = App.Current.MainWindow, msgDialog2 = { Content = App.Current.MainWindow.Resources["str_Exception_error"] } }.ShowDialog();
                return false;
            }
            return true;
        }
    }
}
