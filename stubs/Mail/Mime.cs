// Replacement of Limilabs Mail.dll (a commercial library no registry serves): a part of a mail,
// handing the work to MimeKit.
using System.IO;
using System.Linq;
using MimeKit;

namespace Limilabs.Mail.MIME
{
    /// <summary>
    /// One part of a mail, as an attachment or a picture shown in the HTML body.
    /// </summary>
    public class MimeData
    {
        internal MimeData(MimePart part)
        {
            Part = part;
        }

        internal MimePart Part { get; private set; }

        /// <summary>
        /// The part's file name, else its Content-ID, else empty.
        /// </summary>
        public string FileName
        {
            get { return Part.FileName ?? Part.ContentId ?? string.Empty; }
        }

        /// <summary>
        /// The file name with no path or other characters a file name may not hold.
        /// </summary>
        public string SafeFileName
        {
            get
            {
                var invalid = Path.GetInvalidFileNameChars().Concat(new[] { '/', '\\', ':' }).ToArray();
                return new string(FileName.Select(c => invalid.Contains(c) ? '_' : c).ToArray());
            }
        }

        public string ContentId
        {
            get { return Part.ContentId; }
        }

        /// <summary>
        /// Media type and subtype, e.g. image/png.
        /// </summary>
        public string ContentType
        {
            get { return Part.ContentType.MimeType; }
        }

        /// <summary>
        /// The decoded content.
        /// </summary>
        public byte[] Data
        {
            get
            {
                using (var stream = new MemoryStream())
                {
                    Part.Content.DecodeTo(stream);
                    return stream.ToArray();
                }
            }
        }

        public void Save(string path)
        {
            File.WriteAllBytes(path, Data);
        }
    }

    /// <summary>
    /// A text part; Text is its decoded text.
    /// </summary>
    public class MimeText : MimeData
    {
        internal MimeText(TextPart part) : base(part)
        {
        }

        public string Text
        {
            get { return ((TextPart)Part).Text; }
        }
    }
}
