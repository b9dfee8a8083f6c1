/*
 * These tests print through print_queue_document on CUPS queues and check the outcome: a cups-pdf
 * PDF read back with pdfinfo and OCR, a job counted on a named queue, and a name with path parts
 * refused. Run starts a command-line tool and returns its standard output.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace LocalPrinting.Tests
{
    /// <summary>
    /// print_queue_document on the system's default printer: CUPS with cups-pdf, whose printed
    /// PDFs land in ~/PDF.
    /// </summary>
    public class PrintQueueTests
    {
        /// <summary>
        /// Standard output is read to its end before WaitForExit, so a full output pipe cannot
        /// block the tool.
        /// </summary>
        private static string Run(string program, string arguments)
        {
            ProcessStartInfo start = new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (Process process = Process.Start(start))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        [Fact]
        public void EveryPageOfThePdfIsPrinted()
        {
            string folder = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "PDF");
            // Files already in the folder are set aside so only this job's PDF is found.
            string[] before = Directory.Exists(folder) ? Directory.GetFiles(folder) : new string[0];
            string sent = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "two-pages.pdf");

            JObject reply = Service.Post("print_queue_document", new { name = "two pages.pdf", document = Convert.ToBase64String(File.ReadAllBytes(sent)) });
            // The document goes under its given name, space included, in the temp folder.
            Assert.Equal(Path.Combine(Path.GetTempPath(), "two pages.pdf"), (string)reply["document_name"]);
            // The temp file must be gone once the reply comes.
            Assert.False(File.Exists((string)reply["document_name"]));

            string printed = null;
            // Up to 30 s (60 × 500 ms); a new file counts only once pdfinfo can read a page count
            // from it.
            for (int i = 0; i < 60 && printed == null; i++)
            {
                Thread.Sleep(500);
                printed = Directory.Exists(folder) ? Directory.GetFiles(folder).Except(before).FirstOrDefault(file => Run("pdfinfo", "\"" + file + "\"").Contains("Pages:")) : null;
            }
            Assert.NotNull(printed);
            Assert.Contains("Pages:           2", Run("pdfinfo", "\"" + printed + "\""));

            // The pages are pictures of the PDF's pages: read them back with OCR.
            string image = Path.Combine(Service.Folder, "printed");
            // 150 dpi grayscale; pdftoppm writes one PNG per page, ending in -1.png and -2.png.
            Run("pdftoppm", "-r 150 -gray -png \"" + printed + "\" " + image);
            // The "-" output makes tesseract print the recognised text to standard output.
            Assert.Contains("Hello page one", Run("tesseract", image + "-1.png -"));
            Assert.Contains("Second page here", Run("tesseract", image + "-2.png -"));
        }

        [Fact]
        public void ThePrinterNamedInTheJobPrintsIt()
        {
            // Counts the lines lpstat lists for the PDF2 queue, all jobs included, one line per
            // job.
            Func<int> jobs = () => Run("lpstat", "-W all -o PDF2").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Length;
            int before = jobs();
            string document = Convert.ToBase64String(File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "two-pages.pdf")));
            Assert.Null(Service.Post("print_queue_document", new { name = "named.pdf", port_name = "PDF2", document })["error"]);
            // The job went to PDF2 and not to the default printer.
            Assert.Equal(before + 1, jobs());
        }

        [Fact]
        public void ANameWithPathPartsIsRefused()
        {
            JObject reply = Service.Post("print_queue_document", new { name = "../x.pdf", document = "JVBERi0=" });
            // The error quotes the refused name as given.
            Assert.Equal("Invalid document name: ../x.pdf", (string)reply["error"]);
        }
    }
}
