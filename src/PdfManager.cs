/*
 * Runs the external mutool executable to inspect PDF files and turn them into images.
 * GetPdfPageNum reads the page count, ReadPDFtoImage uses that count to size the numbering of the
 * PNG files it renders into a scratch folder, and convAutoPriorityForPDF checks one page for
 * images to pick a conversion priority. The tool path is relative to the current working directory
 * while the output folder is relative to the entry executable, so the two only agree when the app
 * runs from its own folder. Each method returns 0 or an empty list when the tool or input file is
 * missing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Diagnostics;
using System.Reflection;
using System.Text.RegularExpressions;

namespace epSettingApp
{
    static class PdfManager
    {
        private const string mutoolExePath = ".\\tmp\\exe\\mutool.exe";
        /// <summary>
        /// Shared scratch folder that ReadPDFtoImage wipes on every call, so files from the
        /// previous conversion disappear as soon as the next one begins.
        /// </summary>
        private static string imageOutputFolderPath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\tmp\\pdf\\";
        /// <summary>
        /// pdfの特定のページが画像のみのデータかどうか調べる(遅い)
        /// </summary>
        /// <param name="sourcePath">pdfパス</param>
        /// <param name="pdfPage">pdfページ</param>
        /// <returns></returns>
        public static int convAutoPriorityForPDF(string sourcePath, int pdfPage)
        {
            // The extension check is case-sensitive, so "report.PDF" returns 0 just like a missing
            // file.
            if(Path.GetExtension(sourcePath) != ".pdf" || !File.Exists(sourcePath))
            {
                return 0;
            }
            if (!File.Exists(mutoolExePath))
            {
                return 0;
            }

            var startInfo = new ProcessStartInfo
            {
                FileName = mutoolExePath,
                Arguments = string.Format("info -I \"{0}\" {1}", sourcePath, pdfPage),
                RedirectStandardOutput = true,
                UseShellExecute = false,
                CreateNoWindow = true,
            };

            bool onlyImg;
            using (var p = new Process {StartInfo = startInfo})
            {
                p.Start();
                var output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                // Any occurrence of "Images" in the report counts as image-only and picks
                // ImageConv; otherwise BetterImgF is returned.
                onlyImg = output.Contains("Images");
            }

            if (onlyImg) return (int)MainWindow.ConvPriority.ImageConv;

            return (int)MainWindow.ConvPriority.BetterImgF;
        }
        
        /// <summary>
        /// PDFをPNGデータに変換
        /// </summary>
        /// <param name="pdfFilePath"></param>
        /// <returns></returns>
        public static List<string> ReadPDFtoImage(string pdfFilePath, int pdfPage = 0)
        {
            var convertedFileList = new List<string>();

            if (!File.Exists(mutoolExePath)) return convertedFileList;

            //tempフォルダ初期化
            if (Directory.Exists(imageOutputFolderPath))
            {
                // Runs before the input file is checked, so even an invalid path leaves an empty
                // folder behind.
                Directory.Delete(imageOutputFolderPath, recursive: true);
            }
            Directory.CreateDirectory(imageOutputFolderPath);

            if(Path.GetExtension(pdfFilePath) != ".pdf" || !File.Exists(pdfFilePath))
            {
                return convertedFileList;
            }
            // Page 0 adds no page argument, so mutool renders every page.
            var pdfPageOption = pdfPage == 0 ? "" : pdfPage.ToString();
            // Zero-padding width from the page count: 120 pages gives 3 and the pattern
            // convert%03d.png, so names like convert007.png sort in page order; a count of 0 still
            // yields width 1.
            int digit = GetPdfPageNum(pdfFilePath).ToString().Length;
            //mutoolにpdfファイルを渡して、画像に変換する
            string cmdArgs = "draw " +       //描画コマンド
                    "-w 3200 " +             //横3200dotsの画像に変換
                    "-h 1800 " +             //縦1800dotsの画像に変換
                    "-o \"" +                //出力ファイル
                            Path.Combine(imageOutputFolderPath, string.Format("convert%0{0}d.png", digit)) + "\" " +
                    "\"" + pdfFilePath + "\" " +//入力ファイル(引用符を付けてパーセント記号でエラーが出ないように) 
                            pdfPageOption;
                

            Process p = new Process();
            p.StartInfo = new System.Diagnostics.ProcessStartInfo()
            {
                FileName = mutoolExePath,
                Arguments = cmdArgs,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                CreateNoWindow = true
            };
            Boolean result;
            using (p)
            {
                p.Start();
                // Both streams are read at once, so a full error pipe can't stop the tool.
                var stderr_read = p.StandardError.ReadToEndAsync();
                string stdout_str = p.StandardOutput.ReadToEnd();
                string stderr_str = stderr_read.Result;

                p.WaitForExit();
                result = (p.ExitCode == 0);
            }
            if (result)
            {
                // The folder is listed only on exit code 0; a failed run returns an empty list
                // even if some pages were written.
                convertedFileList = Directory.GetFiles(imageOutputFolderPath).ToList<string>();
            }
            return convertedFileList;
        }


        public static int GetPdfPageNum(string pdfFilePath)
        {
            if (!File.Exists(mutoolExePath)) return 0;

            if (Path.GetExtension(pdfFilePath) != ".pdf" || !File.Exists(pdfFilePath))
            {
                return 0;
            }

            var startInfo = new ProcessStartInfo
            {
                FileName = mutoolExePath,
                Arguments = "info -M \"" + pdfFilePath + "\"",
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                CreateNoWindow = true,
            };
            int pdfPageNum = 0;
            using (var p = new Process { StartInfo = startInfo })
            {
                p.Start();
                var err_read = p.StandardError.ReadToEndAsync();
                var output = p.StandardOutput.ReadToEnd();
                var err_output = err_read.Result;
                p.WaitForExit();

                // Matches a line such as "Pages: 12", giving 12; with no match, or a tool failure,
                // the count is 0.
                var pageMatch = new Regex("Pages:\\s*(\\d+)").Match(output);
                pdfPageNum = pageMatch.Success ? int.Parse(pageMatch.Groups[1].Value) : 0;
            }

            return pdfPageNum;
        }
    }
}
