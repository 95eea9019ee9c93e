// Stand-in for the host graphic builder's linked part information, the metadata that a linked
// part carries in its group. It names no WPF type, so it also loads where WPF does not run.
namespace Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Module.Designer.Group
{
    using System;
    using System.Globalization;

    /// <summary>
    /// The metadata of a linked part: its name, identity, dates, revision and original size.
    /// </summary>
    public class LinkedPartInformation
    {
        /// <summary>
        /// The date format of LastModifiedDateTime: day first, to the second.
        /// </summary>
        private const string DateFormat = "dd/MM/yyyy HH:mm:ss";

        public string Name { get; set; }

        public Guid LinkedPartId { get; set; }

        public string CreationDateTime { get; set; }

        public string LastModifiedDateTime { get; set; }

        public int FileFormatRev { get; set; }

        public double OriginalWidth { get; set; }

        public double OriginalHeight { get; set; }

        public double Magnification { get; set; }

        /// <summary>
        /// The current local time as stored in LastModifiedDateTime.
        /// </summary>
        public static string GetCurrentDate()
        {
            return DateTime.Now.ToString(DateFormat, CultureInfo.InvariantCulture);
        }
    }
}
