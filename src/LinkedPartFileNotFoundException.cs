using System;
using Welbetor.IA.iPCS.Platform.View.Graphic.Common.Exception;

namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.LinkedPartUpdate
{
    /// <summary>
    /// Linked part file not found exceoption
    /// </summary>
    [SerializableAttribute]
    public class LinkedPartFileNotFoundException : LinkedPartException
    {
        /// <summary>
        /// Linked part file not found constructor
        /// </summary>
        /// <param name="s">message</param>
        public LinkedPartFileNotFoundException(String s)
            : base(s)
        { }
        /// <summary>
        /// Linked part file not found linked part file not found, inner exception
        /// </summary>
        /// <param name="msg">message</param>
        /// <param name="ex">inner exception</param>
        public LinkedPartFileNotFoundException(String msg, System.Exception ex)
            : base(msg, ex)
        { }
    }
}
