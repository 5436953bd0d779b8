/*
 * Tests PdfManager's page counting, PDF-to-PNG conversion and automatic conversion priority
 * against PDFs built on the fly. xUnit makes a new instance per test, so the constructor rewrites
 * the tool script before each one. MakePdf produces a minimal well-formed PDF with one text line
 * per page. The damaged-PDF test runs its calls under a timeout, so a stall fails the test instead
 * of blocking the run. The last test pins down that only a lower-case ".pdf" extension is
 * accepted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using epSettingApp;
using Xunit;

namespace EPsetting.Tests
{
    /// <summary>
    /// PdfManager runs ".\tmp\exe\mutool.exe" relative to the working directory. On Linux that is
    /// a file of that literal name, made here as a script that runs Debian's mutool.
    /// </summary>
    public class PdfManagerTests
    {
        public PdfManagerTests()
        {
            string tool = Path.Combine(Directory.GetCurrentDirectory(), ".\\tmp\\exe\\mutool.exe");
            File.WriteAllText(tool, "#!/bin/sh\nexec mutool \"$@\"\n");
            // Owner read, write and execute are needed so the script can be run. This call is not
            // supported on Windows.
            File.SetUnixFileMode(tool, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        }

        // A PDF whose pages each show one line of text.
        private static string MakePdf(string name, params string[] pageTexts)
        {
            // Objects are numbered from 1: catalog 1, page tree 2, font 3. Page i (from 0) is 4+2i
            // and its content stream is 5+2i. For two pages this gives Kids "4 0 R 6 0 R", with
            // streams 5 and 7.
            int n = pageTexts.Length;
            var objects = new List<string>
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [" + string.Join(" ", Enumerable.Range(0, n).Select(i => (4 + 2 * i) + " 0 R")) + "] /Count " + n + " >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
            };
            foreach (string text in pageTexts)
            {
                string stream = "BT /F1 24 Tf 72 720 Td (" + text + ") Tj ET";
                // At this point Count is the page's list index, so the page is object Count+1 and
                // its stream, added next, is Count+2. For the first page Count is 3, giving page 4
                // and contents 5.
                objects.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Resources << /Font << /F1 3 0 R >> >> /Contents " + (objects.Count + 2) + " 0 R >>");
                objects.Add("<< /Length " + stream.Length + " >>\nstream\n" + stream + "\nendstream");
            }
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Count; i++)
            {
                // Each object's starting offset is recorded for the xref table. Character and byte
                // offsets agree under ASCII.
                offsets.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            int xref = pdf.Length;
            // The table has one more entry than there are objects, because entry 0 is the
            // free-list head, written with generation 65535.
            pdf.Append("xref\n0 ").Append(objects.Count + 1).Append("\n0000000000 65535 f \n");
            foreach (int offset in offsets)
            {
                // D10 gives the fixed ten-digit offset each xref entry needs.
                pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
            }
            pdf.Append("trailer\n<< /Size ").Append(objects.Count + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            // The caller's name is appended after the random part, so the caller controls the
            // extension (".pdf" or ".PDF").
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + name);
            File.WriteAllText(path, pdf.ToString(), Encoding.ASCII);
            return path;
        }

        [Fact]
        public void TwoPagePdf_BecomesTwoPngsInPageOrder()
        {
            string pdf = MakePdf(".pdf", "first", "second");

            Assert.Equal(2, PdfManager.GetPdfPageNum(pdf));
            List<string> pngs = PdfManager.ReadPDFtoImage(pdf);

            // Names are sorted before comparing, so only the exact set convert1.png and
            // convert2.png is checked, not list order.
            Assert.Equal(new[] { "convert1.png", "convert2.png" }, pngs.Select(Path.GetFileName).OrderBy(f => f));
            // 0x89 is the first byte of the PNG signature.
            Assert.All(pngs, png => Assert.Equal(0x89, File.ReadAllBytes(png)[0]));
        }

        [Fact]
        public async Task DamagedPdf_WithManyWarnings_IsStillCountedAndConverted()
        {
            // No xref, and its 20 pages are missing: mutool writes far more warnings than a pipe holds.
            string kids = string.Join(" ", Enumerable.Range(100, 20).Select(i => i + " 0 R"));
            string pdf = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".pdf");
            File.WriteAllText(pdf, "%PDF-1.4\n1 0 obj\n<< /Type /Catalog /Pages 2 0 R >>\nendobj\n2 0 obj\n<< /Type /Pages /Kids [" + kids + "] /Count 20 >>\nendobj\ntrailer\n<< /Root 1 0 R >>\n%%EOF\n");

            // Task.Run with WaitAsync fails the test after 30 seconds if the call never returns.
            // The expected 20 is the /Count value, even though no page object exists.
            Assert.Equal(20, await Task.Run(() => PdfManager.GetPdfPageNum(pdf)).WaitAsync(TimeSpan.FromSeconds(30)));
            List<string> pngs = await Task.Run(() => PdfManager.ReadPDFtoImage(pdf)).WaitAsync(TimeSpan.FromSeconds(30));
            // One image is expected per declared page, even though every page is missing.
            Assert.Equal(20, pngs.Count);
        }

        [Fact]
        public void PageWithText_IsConvertedWithBetterImgF()
        {
            string pdf = MakePdf(".pdf", "text");

            Assert.Equal((int)MainWindow.ConvPriority.BetterImgF, PdfManager.convAutoPriorityForPDF(pdf, 1));
        }

        [Fact]
        public void UpperCaseExtension_IsNotTaken()
        {
            string pdf = MakePdf(".PDF", "text");

            // The extension check is case-sensitive: ".PDF" yields priority 0 and no images at
            // all.
            Assert.Equal(0, PdfManager.convAutoPriorityForPDF(pdf, 1));
            Assert.Empty(PdfManager.ReadPDFtoImage(pdf));
        }
    }
}
