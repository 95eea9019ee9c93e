using System.Collections.Generic;
using System.Windows.Controls;

namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.LinkedPartUpdate
{
    /// <summary>
    /// Contains methods to query the content of {Linked Part File}.
    /// </summary>
    public interface ILinkedPartQuery
    {
        /// <summary>
        /// Query for the availability of any Linked Part contained in the 
        /// payload of <see cref="System.Windows.Controls.Panel"/>.
        /// </summary>
        /// <param name="parent">The Panel containing Linked Part.</param>
        /// <returns>true if any Linked Parts are detected, false otherwise.</returns>
        bool HasLinkedPart(Panel parent);

        /// <summary>
        /// Query for the {Linked Part Content} of a given {Linked Part File}.
        /// </summary>
        /// <param name="lpFullPath">
        /// The FullPath of <see cref="Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Common.FileExtensions.LPT"/> file.
        /// </param>
        /// <returns>
        /// A <see cref="Node"/> object containing the details of the nested Linked Part.
        /// </returns>
        /// <exception cref="InvalidLinkedPartException">
        /// Content of the Linked Part file is corrupted.
        /// </exception>
        /// <exception cref="System.IO.FileNotFoundException">
        /// Linked Part File is not found.
        /// </exception>
        Node RetrieveLinkedPartInfo(string lpFullPath);

        /// <summary>
        /// Query for the {Nested Linked Part Content} of a given {Linked Part File}.
        /// </summary>
        /// <param name="lpFullPath">
        /// The FullPath of <see cref="Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Common.FileExtensions.LPT"/> file.
        /// </param>
        /// <returns>
        /// A <see cref="Node"/> object containing the details of the nested Linked Part.
        /// </returns>
        /// <exception cref="InvalidLinkedPartException">
        /// Content of the Linked Part file is corrupted.
        /// </exception>
        /// <exception cref="System.IO.FileNotFoundException">
        /// Linked Part File is not found.
        /// </exception>
        Node RetrieveNestedLinkedPartInfo(string lpFullPath);

        /// <summary>
        /// Retrieve full path to all accessible linked parts.
        /// </summary>
        /// <returns>Array of full path to accessible linked parts.</returns>
        string[] RetrieveAllLinkedParts();

        /// <summary>
        /// Gets the directory containing the Linked Part.
        /// </summary>
        string LinkedPartDirectory {get;}

        /// <summary>
        /// Check the existence of the Linked Part in the collection of indexed 
        /// filenames from LinkedPartStorage.
        /// </summary>
        /// <param name="nameOfLP">The name of the Linked Part.</param>
        /// <returns>
        /// true if nameOfLP is found in LinkedPartFileNameIndex, 
        /// false otherwise
        /// </returns>
        bool Exists(string nameOfLP);

        /// <summary>
        /// Check the existence of the Linked Part in the collection of indexed 
        /// filenames from LinkedPartStorage.
        /// </summary>
        /// <param name="nameOfLP">The name of the Linked Part</param>
        /// <param name="lpFilePath">Contain the full path if exists returns true.
        /// Value is unreliable if method returns false.</param>
        /// <returns>True if nameOfLP is found in LinkedPartFileNameIndex for the first time otherwise it returns false.
        /// The return value can also indicate whether the Linked Part file exists or not.
        /// If value is true, the Linked Part file exists; otherwise, the file does not exist.</returns>
        bool Exists(string nameOfLP, ref string lpFilePath);

        /// <summary>
        /// Clears cached content of LinkedPartFiles.
        /// </summary>
        void ClearCache();

        /// <summary>
        /// Retrieve list of top level linked parts in graphicFileFullPath flat screen file.
        /// </summary>
        /// <param name="graphicFileFullPath">Flat screen file to searched linked parts.</param>
        /// <param name="topLpNames">List of top level linked parts.</param>
        /// <param name="quotedLpUpdateReqd">List of values specifying whether a linked part has a quoted revision that is different
        /// from the actual revision.</param>
        void RetrieveTopLevelLinkedParts(string graphicFileFullPath, out List<string> topLpNames, out List<bool> quotedLpUpdateReqd);

        /// <summary>
        /// OnQueryError event notifies the caller that an error has occurred when executing the query.
        /// </summary>
        event LinkedPartErrHandler OnQueryError;
    }
}
