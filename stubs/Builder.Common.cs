// Stand-in for the host graphic builder's file extension constants. It names no WPF type.
namespace Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Common
{
    /// <summary>
    /// Extensions of the graphic builder's files.
    /// </summary>
    public static class FileExtensions
    {
        /// <summary>
        /// A linked part file.
        /// </summary>
        public const string LPT = ".lpt";
    }
}
