// Stand-in for SautinSoft.UseOffice (not served here), which drives Microsoft Word, a host
// program that cannot run here. This plain stand-in needs no Word: it turns an HTML file into an
// RTF document that holds the page's text, for both the RTF and the DOC direction.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace SautinSoft
{
    public class UseOffice
    {
        public enum eDirection
        {
            HTML_to_RTF,
            HTML_to_DOC
        }

        public string Serial { get; set; }

        /// <summary>
        /// 0 when the converter is ready (4 would mean that Office was not found).
        /// </summary>
        public int InitWord()
        {
            return 0;
        }

        public void CloseWord()
        {
        }

        /// <summary>
        /// Returns 0 when the document was written.
        /// </summary>
        public int ConvertFile(string inputFile, string outputFile, eDirection direction)
        {
            string html = File.ReadAllText(inputFile);
            html = Regex.Replace(html, @"<(script|style|head)[^>]*>.*?</\1>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            html = Regex.Replace(html, @"<br[^>]*>|</(p|div|tr|li|h[1-6])>", "\n", RegexOptions.IgnoreCase);
            string text = WebUtility.HtmlDecode(Regex.Replace(html, "<[^>]*>", ""));
            StringBuilder rtf = new StringBuilder(@"{\rtf1\ansi\deff0{\fonttbl{\f0 Arial;}}\f0\fs20 ");
            foreach (char c in Regex.Replace(text.Trim(), @"\n\s*\n+", "\n\n"))
            {
                if (c == '\\' || c == '{' || c == '}') rtf.Append('\\').Append(c);
                else if (c == '\n') rtf.Append(@"\par ");
                else if (c == '\r') continue;
                else if (c > 127) rtf.Append(@"\u").Append((int)(short)c).Append('?');
                else rtf.Append(c);
            }
            File.WriteAllText(outputFile, rtf.Append('}').ToString(), Encoding.ASCII);
            return 0;
        }
    }
}
