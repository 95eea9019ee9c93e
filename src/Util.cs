/*
 * Locates linked part files on disk by name and parses date-time text. Both Exists overloads go
 * through IsLPFoundInDir. It gives the name the LPT extension and builds a search pattern short
 * enough for the deepest subdirectory under the linked part directory. It then searches every
 * subdirectory and keeps the first result whose file name matches exactly, ignoring case.
 * Directory errors from the search are rethrown as LinkedPartException; an error while measuring
 * subdirectory depths is only logged.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Common;

namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.LinkedPartUpdate
{
    internal class Util
    {
        /// <summary>
        /// Path length budget used when sizing the search pattern: the longest directory path plus
        /// the file name must not exceed it.
        /// </summary>
        private const int MaximumFilenameLength = 259;
        private static readonly IFormatProvider CultureForDateTime = 
            new System.Globalization.CultureInfo("ms-MY");

        /// <summary>
        /// Parses with the fixed culture in CultureForDateTime first; on a FormatException it
        /// retries with the current culture, whose own FormatException reaches the caller.
        /// </summary>
        internal static DateTime ParseDateTime(string dateTimeStr)
        {
            try
            {
                return DateTime.Parse(dateTimeStr, CultureForDateTime, DateTimeStyles.None);
            }
            catch (FormatException)
            {
                return DateTime.Parse(dateTimeStr);
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0"), 
        SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1"), 
        SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2")]
        internal static bool Exists(string lpDir, string nameOfLP)
        {
            bool found = false;
            string full_path = string.Empty;

            if (true == IsLPFoundInDir(lpDir, nameOfLP, ref full_path))
            {
                found = true;
            }

            return found;
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0"), 
        SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1"), 
        SuppressMessage("Design", "CA1062:Validate arguments of public methods", MessageId = "2"), 
        SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2")]
        internal static bool Exists(string lpDir, string nameOfLP, ref string fullPath)
        {
            bool found = false;

            if (true == IsLPFoundInDir(lpDir, nameOfLP, ref fullPath))
            {
                found = true;
            }

            return found;
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0"), 
        SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1"), 
        SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2"), 
        SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static bool IsLPFoundInDir(string lpDir, string nameOfLP, ref string fullPath)
        {
            // A null or empty name is rejected before any disk access.
            if (string.IsNullOrEmpty(nameOfLP))
            {
                throw new ArgumentException("linkedpart name");
            }

            string lpFileName = string.Empty;
            // For example, a name of Pump gets the LPT extension appended, while a name already
            // ending in that extension in any letter case is used as given.
            if (Path.HasExtension(nameOfLP) &&
                (0 == string.Compare(Path.GetExtension(nameOfLP), FileExtensions.LPT, true)))
            {
                lpFileName = nameOfLP;
            }
            else
            {
                lpFileName = nameOfLP + FileExtensions.LPT;
            }

            string[] filepaths = null;
            try
            {
                filepaths = Directory.GetFiles(
                    lpDir, GetLinkedPartFileSearchPattern(lpDir, lpFileName), SearchOption.AllDirectories);
            }
            catch (ArgumentException ex)
            {
                throw new LinkedPartException(ex.Message, ex);
            }
            catch (IOException ioe)
            {
                throw new LinkedPartException(ioe.Message, ioe);
            }
            catch (UnauthorizedAccessException uae)
            {
                throw new LinkedPartException(uae.Message, uae);
            }

            // The pattern may contain a wildcard, so results are filtered for the exact file name;
            // when several subdirectories hold it, the first in the order Directory.GetFiles
            // returned wins.
            if (null != filepaths && (0 < filepaths.Length))
            {
                string lpFullPathToFound = GetFirstLinkedPartFilenameMatch(lpFileName, filepaths);
                if (false == string.IsNullOrEmpty(lpFullPathToFound))
                {
                    fullPath = lpFullPathToFound;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// List.Find returns null when no entry matches, which IsLPFoundInDir treats as not found.
        /// </summary>
        private static string GetFirstLinkedPartFilenameMatch(string linkedPartFilename, string[] linkedPartFiles)
        {
            List<string> fullPathList = new List<string>(linkedPartFiles);
            string lpFullPathToFound = fullPathList.Find(delegate(string target)
            {
                return string.Equals(
                    linkedPartFilename, Path.GetFileName(target), StringComparison.CurrentCultureIgnoreCase);
            });

            return lpFullPathToFound;
        }

        private static string GetLinkedPartFileSearchPattern(string lpDir, string linkedPartFilename)
        {
            string logicalLinkedPartFilename = linkedPartFilename;
            int maxLpDirLen = GetMaximumDirectoryLength(lpDir);
            // For example, with a deepest directory of 240 characters, a 4-character extension and
            // a 30-character file name, 270 exceeds 259. targetLen is then 259 - (240 + 4 + 2) =
            // 13, and the pattern is the first 13 stem characters, a star and the extension. This
            // test guarantees targetLen is shorter than the stem, so Substring stays in range.
            if ((maxLpDirLen + linkedPartFilename.Length) > MaximumFilenameLength)
            {
                string extension = Path.GetExtension(linkedPartFilename);
                // If the deepest directory is already near the limit, the stem is dropped and the
                // pattern is "*" and the extension; the exact name is checked on the matches.
                int targetLen = Math.Max(0, MaximumFilenameLength - (maxLpDirLen + extension.Length + "*.".Length));
                logicalLinkedPartFilename = string.Format(
                    "{0}*{1}",
                    Path.GetFileNameWithoutExtension(linkedPartFilename).Substring(0, targetLen),
                    extension);
            }

            return logicalLinkedPartFilename;
        }
        
        private static int GetMaximumDirectoryLength(string lpDir)
        {
            // Starts from lpDir's own length, so a directory with no subdirectories, or one whose
            // listing fails, still gives a usable value.
            int maximumDirLen = lpDir.Length;
            try
            {
                string[] directories = Directory.GetDirectories(lpDir, "*.*", SearchOption.AllDirectories);
                if (0 < directories.Length)
                {
                    // Sorting longest first puts the maximum at index 0.
                    SortStringArrayLengthDescending(directories);
                    maximumDirLen = Math.Max(maximumDirLen, directories[0].Length);
                }
            }
            catch (System.Exception ex)
            {
                Logger.Instance.Error(ex.Message, ex);
            }

            return maximumDirLen;
        }

        /// <summary>
        /// Sorts in place by length, longest first; order among equal lengths is not defined
        /// because Array.Sort is not stable.
        /// </summary>
        private static void SortStringArrayLengthDescending(string[] directories)
        {
            if (0 < directories.Length)
            {
                Array.Sort(directories, delegate(string left, string right)
                {
                    if (left.Length > right.Length)
                    {
                        return -1;
                    }
                    else if (left.Length < right.Length)
                    {
                        return 1;
                    }

                    return 0;
                });
            }
        }
    }
}
