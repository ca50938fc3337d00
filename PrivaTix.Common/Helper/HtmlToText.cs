using System.Net;
using System.Text.RegularExpressions;

namespace PrivaTix.Common.Helper
{
    /// <summary>
    /// Gives the plain text of an HTML string: scripts and styles removed, each tag replaced by a
    /// word boundary, line breaks kept, entities decoded.
    /// </summary>
    public class HtmlToText
    {
        public string Convert(string html)
        {
            if (string.IsNullOrEmpty(html))
            {
                return string.Empty;
            }

            string text = Regex.Replace(html, @"<(script|style|head)[^>]*>.*?</\1\s*>", string.Empty, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            text = Regex.Replace(text, @"\s+", " ");
            text = Regex.Replace(text, @"<br\s*/?>|</(p|div|tr|li|h\d)\s*>", "\r\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(Regex.Replace(text, @"<[^>]*>", " "), " +", " ");
            text = WebUtility.HtmlDecode(text);
            return Regex.Replace(text, @"[ \t]*\r\n[ \t]*", "\r\n").Trim();
        }
    }
}
