// Stand-in for NReco.PdfGenerator (not served here): the one call this program makes. Like the
// real library it hands the page to wkhtmltopdf, here the one Debian installs on the PATH.
using System;
using System.Diagnostics;
using System.IO;

namespace NReco.PdfGenerator
{
    public class HtmlToPdfConverter
    {
        /// <summary>
        /// Renders an HTML page to the bytes of a PDF document.
        /// </summary>
        public byte[] GeneratePdf(string htmlContent)
        {
            string page = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".html");
            string pdf = Path.ChangeExtension(page, ".pdf");
            try
            {
                File.WriteAllText(page, htmlContent);
                ProcessStartInfo info = new ProcessStartInfo("wkhtmltopdf", "-q \"" + page + "\" \"" + pdf + "\"");
                info.UseShellExecute = false;
                info.RedirectStandardError = true;
                using (Process process = Process.Start(info))
                {
                    string errors = process.StandardError.ReadToEnd();
                    process.WaitForExit();
                    if (process.ExitCode != 0 || !File.Exists(pdf))
                        throw new InvalidOperationException("wkhtmltopdf failed: " + errors);
                }
                return File.ReadAllBytes(pdf);
            }
            finally
            {
                File.Delete(page);
                File.Delete(pdf);
            }
        }
    }
}
