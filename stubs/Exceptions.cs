// Stand-ins for the exception types of the host graphic builder.
namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.Exception
{
    using System;

    /// <summary>
    /// Base of the errors raised by the graphic system.
    /// </summary>
    [Serializable]
    public class GraphicSystemException : System.Exception
    {
        public GraphicSystemException(string message)
            : base(message)
        {
        }

        public GraphicSystemException(string message, System.Exception innerException)
            : base(message, innerException)
        {
        }
    }
}

namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.Persistency.Exception
{
    using System;

    /// <summary>
    /// A file of the graphic builder could not be opened, read, written or removed.
    /// </summary>
    [Serializable]
    public class FileAccessorException : System.Exception
    {
        public FileAccessorException(string message, System.Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
