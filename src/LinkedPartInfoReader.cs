using System;
using System.Collections.Generic;
using System.Xml;
using Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Module.Designer.Group;

namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.LinkedPartUpdate
{
    /// <summary>
    /// Reads part metadata as attributes of the information element found by local name and CLR
    /// namespace URI, without loading the part.
    /// </summary>
    internal class LinkedPartInfoReader
    {
        #region Constants

        public static readonly string LpLinkedPartId = "LinkedPartId";
        public static readonly string LpLastModifiedDateTime = "LastModifiedDateTime";
        public static readonly string LpFileFormatRev = "FileFormatRev";
        public static readonly string LpCreationDateTime = "CreationDateTime";
        public static readonly string LpName = "Name";
        public static readonly string LpOriginalWidth = "OriginalWidth";
        public static readonly string LpMagnification = "Magnification";
        public static readonly string LpOriginalHeight = "OriginalHeight";
        /// <summary>
        /// The element name and its namespace are computed in the static constructor from the
        /// LinkedPartInformation type, so a rename or move of that type changes what the reader
        /// matches.
        /// </summary>
        public static readonly string LinkedPartElementName;
        public static readonly string LinkedPartNamespaceURI;
        public static readonly string LinkedpartRootElement = "GroupComponent";
        #endregion

        #region Constructor

        /// <summary>
        /// The XAML namespace has the form "clr-namespace:&lt;namespace&gt;;assembly=&lt;assembly
        /// name&gt;", the mapping a XAML file uses to refer to this type.
        /// </summary>
        static LinkedPartInfoReader()
        {
            Type t = typeof(LinkedPartInformation);
            LinkedPartElementName = t.Name;
            LinkedPartNamespaceURI = "clr-namespace:" + t.Namespace + ";assembly=" + t.Assembly.GetName().Name;
        }        
        #endregion

        #region Public static methods
        /// <summary>
        /// Method to Read Linked Part Information from LinkedPart File
        /// </summary>
        /// <param name="xamlURI">string</param>
        /// <returns>LinkedPartInformation</returns>
        /// <exception cref="LinkedPartException">When any error is encountered in reading Linked Part File</exception>
        public static LinkedPartInformation ReadLinkedPartInformation(string xamlURI)
        {
            // A null or empty path returns null instead of throwing, and so does a file with no
            // information element.
            if (!string.IsNullOrEmpty(xamlURI))
            {
                try
                {
                    using (XmlReader reader = XmlReader.Create(xamlURI))
                    {
                        if (reader.ReadToFollowing(LinkedPartElementName, LinkedPartNamespaceURI))
                        {
                            LinkedPartInformation lpInfo = new LinkedPartInformation();
                            ReadLinkedPartInfo(reader, lpInfo);
                            return lpInfo;
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    // Every read or XML failure is wrapped, so callers only need to catch
                    // LinkedPartException.
                    throw new LinkedPartException(string.Format("Error reading file {0}", xamlURI), ex);
                }
            }
            return null;
        }

        /// <summary>
        /// Method to read all LinkedParts in a Linked Part File
        /// </summary>
        /// <param name="xamlURI">string</param>
        /// <returns>List&lt;LinkedPartInformation&gt;</returns>
        /// <exception cref="LinkedPartException">When any error is encountered in reading Linked Part File</exception>
        public static List<LinkedPartInformation> ReadTopLevelLinkedParts(string xamlURI)
        {
            // Never returns null; an empty path or a file with no parts gives an empty list.
            List<LinkedPartInformation> results = new List<LinkedPartInformation>();

            if (!string.IsNullOrEmpty(xamlURI))
            {
                try
                {
                    using (XmlReader reader = XmlReader.Create(xamlURI))
                    {
                        while (reader.ReadToFollowing(LinkedPartElementName, LinkedPartNamespaceURI))
                        {
                            LinkedPartInformation lpInfo = new LinkedPartInformation();
                            ReadLinkedPartInfo(reader, lpInfo);
                            results.Add(lpInfo);
                            // Skipping past the whole part keeps the next ReadToFollowing from
                            // matching information elements nested inside this part, so only
                            // top-level parts are listed.
                            SkipToEndOfLinkedPart(reader);
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    throw new LinkedPartException(string.Format("Error reading file {0}", xamlURI), ex);
                }
            }
            return results;
        }

        #endregion
        #region Private static methods
        /// <summary>
        /// Method to Read Linked Part Information from LinkedPart File
        /// </summary>
        /// <param name="reader">XmlReader</param>
        /// <param name="lpInfo">LinkedPartInformation</param>        
        private static void ReadLinkedPartInfo(XmlReader reader, LinkedPartInformation lpInfo)
        {
            String tempString = string.Empty;

            // A missing attribute reads as an empty string, so Name and the date fields are never
            // null.
            lpInfo.Name = ReadAttribute(reader, LpName);

            tempString = ReadAttribute(reader, LpOriginalWidth);
            // Missing or unparsable numbers are ignored and the property keeps its default;
            // parsing uses the current culture.
            if (!string.IsNullOrEmpty(tempString))
            {
                try
                {
                    lpInfo.OriginalWidth = Double.Parse(tempString);
                }
                catch
                {
                }
            }

            tempString = ReadAttribute(reader, LpOriginalHeight);
            if (!string.IsNullOrEmpty(tempString))
            {
                try
                {
                    lpInfo.OriginalHeight = Double.Parse(tempString);
                }
                catch
                {
                }
            }

            lpInfo.CreationDateTime = ReadAttribute(reader, LpCreationDateTime);

            lpInfo.LastModifiedDateTime = ReadAttribute(reader, LpLastModifiedDateTime);

            tempString = ReadAttribute(reader, LpLinkedPartId);
            if (!string.IsNullOrEmpty(tempString))
            {
                try
                {
                    // A malformed GUID is swallowed the same way, leaving LinkedPartId at its
                    // default.
                    lpInfo.LinkedPartId = new Guid(tempString);
                }
                catch
                {
                }
            }

            tempString = ReadAttribute(reader, LpMagnification);
            if (!string.IsNullOrEmpty(tempString))
            {
                try
                {
                    lpInfo.Magnification = Double.Parse(tempString);
                }
                catch
                {
                }
            }

            tempString = ReadAttribute(reader, LpFileFormatRev);
            if (!string.IsNullOrEmpty(tempString))
            {
                try
                {
                    lpInfo.FileFormatRev = int.Parse(tempString);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Method to Read the value for an Attribute, null value is converted to empty string
        /// </summary>
        /// <param name="reader">XmlReader</param>
        /// <param name="attribName">string</param>
        /// <returns>string</returns>
        private static string ReadAttribute(XmlReader reader, string attribName)
        {
            string value = reader.GetAttribute(attribName);
            if (null == value)
            {
                value = string.Empty;
            }
            return value;
        }

        /// <summary>
        /// Method to Skip to the end of a LinkedPart in the Linked Part File
        /// </summary>
        /// <param name="reader">XmlReader</param>
        private static void SkipToEndOfLinkedPart(XmlReader reader)
        {
            // Skip is repeated until the depth falls two levels below the information element,
            // which leaves its containing element as well; if the file has fewer levels than that,
            // the loop depends on where Skip stops at end of file.
            int startDepth = reader.Depth;
            do
            {
                reader.Skip();
            }
            while (reader.Depth != (startDepth - 2));
        }

        /// <summary>
        /// Method to determine if a LinkedPart is nested within another LinkedPart (one level deep only)
        /// </summary>
        /// <param name="xamlURI">string</param>
        /// <returns>bool</returns>
        /// <exception cref="LinkedPartException">When any error is encountered in reading Linked Part File</exception>
        public static bool IsNestedLinkedPart(string xamlURI)
        {
            // Unlike the other readers, a null or empty path is not checked first and ends up
            // wrapped in LinkedPartException.
            bool hasNestedLp = false;
            try
            {
                using (XmlReader reader = XmlReader.Create(xamlURI))
                {
                    int lpCount = 0;
                    while (reader.ReadToFollowing(LinkedPartElementName, LinkedPartNamespaceURI))
                    {
                        lpCount++;
                        // The first match is the part's own information and a second match means
                        // one nested part; reading stops there instead of counting them all.
                        if (lpCount == 2)
                        {
                            hasNestedLp = true;
                            break;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw new LinkedPartException(string.Format("Error reading linked part file {0}", xamlURI), ex);
            }
            return hasNestedLp;
        }

        #endregion
    }
}
