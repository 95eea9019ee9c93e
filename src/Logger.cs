/*
 * Holds one shared log for the linked part library, which callers reach through Instance, for
 * example to write warnings.
 */
using Dotnet.Commons.Logging;
namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.LinkedPartUpdate
{
    /// <summary>
    /// Linked part logger.
    /// </summary>
    public static class Logger
    {
        /// <summary>
        /// Created once when the class is first used; Instance only returns it and never replaces
        /// it.
        /// </summary>
        private static ILog logger = LogFactory.GetLogger("CentumVP LinkedPart Library");

        /// <summary>
        /// Logger instance.
        /// </summary>
        public static ILog Instance
        {
            get
            {
                return logger;
            }
        }
    }
}
