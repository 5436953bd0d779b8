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
        public string Create(EpSettingModel file)
        {
            var setting = file;
            if (setting.Language == "ja") setting.Language = "ja-JP";
            if (setting.Regdate.Contains("/")) setting.Regdate = "";

            var options = new JsonSerializerOptions()
            {
                Encoder = JavaScriptEncoder.Create(UnicodeRanges.BasicLatin),
                WriteIndented = true,
            };
            var jsonString_settings = JsonSerializer.Serialize(setting, options);

            return jsonString_settings;
        }
        /// <summary>
        /// On any failure an error dialog is shown instead of throwing. The model held at that
        /// point is returned, which is a new default instance when deserializing fails.
        /// </summary>
        public EpSettingModel Parse(string result)
        {
            EpSettingModel file = new EpSettingModel();
            try
            {
                file = JsonSerializer.Deserialize<EpSettingModel>(result);
                file.Language = Language_check(file.Language);
                file.Timezone = Timezone_check(file.Timezone);
            }
            catch (Exception)
            {
                new MsgDialog2() { Owner = Application.Current.MainWindow, msgDialog2 = { Content = Application.Current.MainWindow.Resources["str_Exception_error"] } }.ShowDialog();
            }
            return file;
        }
        /// <summary>
        /// Reads the whole file and parses it like Parse. A missing or unreadable file shows the
        /// error dialog and yields a default model.
        /// </summary>
        public EpSettingModel Parse_setting(string fileName)
        {
            EpSettingModel file = new EpSettingModel();
            try
            {
                using (System.IO.StringReader sr1 = new System.IO.StringReader(System.IO.File.ReadAllText(fileName))) //json
                {
                    file = JsonSerializer.Deserialize<EpSettingModel>(sr1.ReadToEnd());
                    file.Language = Language_check(file.Language);
                    file.Timezone = Timezone_check(file.Timezone);
                }
            }
            catch (Exception)
            {
                new MsgDialog2() { Owner = App.Current.MainWindow, msgDialog2 = { Content = App.Current.MainWindow.Resources["str_Exception_error"] } }.ShowDialog();
            }
            return file;
        }

        /// <summary>
        /// Same steps as Parse_setting.
        /// </summary>
        public EpSettingModel Parse_status(string fileName)
        {
            EpSettingModel file = new EpSettingModel();
            try
            {
                using (System.IO.StringReader sr1 = new System.IO.StringReader(System.IO.File.ReadAllText(fileName))) //json
                {
                    file = JsonSerializer.Deserialize<EpSettingModel>(sr1.ReadToEnd());
                    file.Language = Language_check(file.Language);
                    file.Timezone = Timezone_check(file.Timezone);
                }
            }
            catch (Exception)
            {
                new MsgDialog2() { Owner = App.Current.MainWindow, msgDialog2 = { Content = App.Current.MainWindow.Resources["str_Exception_error"] } }.ShowDialog();
            }
            return file;
        }

        /// <summary>
        /// Returns false after showing the error dialog. The folder of outputPath is created when
        /// missing.
        /// </summary>
        public bool Output(string jsonString, string outputPath, bool backupchk)
        {
            try
            {
                if (!Directory.Exists(Path.GetDirectoryName(outputPath)))
                    Directory.CreateDirectory(Path.GetDirectoryName(outputPath));

                // With backupchk, the current file is kept as bk_<name> in the same folder, for
                // example D:\cfg\a.dat becomes D:\cfg\bk_a.dat. Only one backup generation is
                // kept.
                if (backupchk)
                {
                    var dir_name = Path.GetDirectoryName(outputPath);
                    var file_name = Path.GetFileName(outputPath);
                    if (File.Exists(outputPath))
                    {
                        // An earlier backup is removed first because File.Move throws when the
                        // target exists. A failed delete is ignored, and the Move then lands in
                        // the catch below.
                        try { File.Delete(dir_name + "\\bk_" + file_name); } catch { }
                        File.Move(outputPath, dir_name + "\\bk_" + file_name);
                    }
                }

                // UTF-8 without a byte order mark. WriteLine adds a trailing newline after the
                // JSON.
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
