using System;
using Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Designer.ComponentIterator;
using Welbetor.IA.iPCS.Platform.View.Graphic.Common.LinkedPartUpdate.Iterator;
using System.IO;

namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.LinkedPartUpdate
{
    /// <summary>
    /// Linked Part Utility factory class.
    /// </summary>
    public class LinkedPartUpdateFactory
    {
        /// <summary>
        /// Ensures registration of linked part iterator
        /// </summary>
        static LinkedPartUpdateFactory()
        {
            // The iterator is registered once before any query or updater is made, because the
            // static constructor runs before the first factory method.
            ComponentIteratorFactory.RegisterIterator<ILinkedPartIterator, LinkedPartIteratorProvider>();
        }

        /// <summary>
        /// Factory method to get an implementation of ILinkedPartQuery.
        /// </summary>
        /// <param name="lpDirectory">Linked Part Directory for Linked Part to be processed.
        /// Linked Parts are expected to be in sub-directories.</param>
        /// <returns>ILinkedPartQuery</returns>
        public static ILinkedPartQuery GetLinkedPartQuery(string lpDirectory)
        {
            try
            {
                // A bad directory is logged as a warning and a do-nothing query is returned, so
                // callers never get null or an exception here.
                Validate(lpDirectory);
            }
            catch (LinkedPartException lpEx)
            {
                Logger.Instance.Warn(lpEx.Message, lpEx);
                //return a null instance, thus ignoring the problem.
                return new NullQueryLinkedParts();
            }

            return new QueryLinkedParts(lpDirectory);
        }

        /// <summary>
        /// Factory method to get an ILinkedPartUpdate implementation
        /// </summary>
        /// <param name="lpDirectory">Linked Part Directory for Linked Part to be processed.
        /// Linked Parts are expected to be in sub-directories.</param>
        /// <returns>ILinkedPartUpdate</returns>
        public static ILinkedPartUpdate GetLinkedPartUpdater(string lpDirectory)
        {
            try
            {
                Validate(lpDirectory);
            }
            catch (LinkedPartException lpEx)
            {
                Logger.Instance.Warn(lpEx.Message, lpEx);
                //return a null instance, thus ignoring the problem.
                return new NullUpdateLinkedParts();
            }

            return new UpdateLinkedParts(lpDirectory);
        }

        /// <summary>
        /// Validate the directory path to linked part. Throws an exception if validation fails.
        /// </summary>
        /// <param name="lpDirectory">Full path to directory that hold the linked parts.</param>
        private static void Validate(string lpDirectory)
        {
            if (String.IsNullOrEmpty(lpDirectory))
            {
                // A null or empty path fails before the file system is checked.
                throw new LinkedPartException("Invalid linked part directory");
            }
            if (!Directory.Exists(lpDirectory))
            {
                // The path must exist and be a directory; a path to a file fails too.
                throw new LinkedPartException(Resources.LpDirNotFound);
            }
        }
    }
}
