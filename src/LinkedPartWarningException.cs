using System;
using Welbetor.IA.iPCS.Platform.View.Graphic.Common.Exception;

namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.LinkedPartUpdate
{
    /// <summary>
    /// Linked Part warning exception
    /// </summary>
    public class LinkedPartWarningException : GraphicSystemException
    {
        /// <summary>
        /// Linked part file warning constructor
        /// </summary>
        /// <param name="s">message</param>
        public LinkedPartWarningException(String s)
            : base(s) { }
        /// <summary>
        /// Linked part file warning constructor
        /// </summary>
        /// <param name="msg">message</param>
        /// <param name="ex">inner exception</param>
        public LinkedPartWarningException(String msg, System.Exception ex)
            : base(msg, ex) { }
    }
}
