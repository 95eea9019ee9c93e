using System;
using System.Windows.Controls;

namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.LinkedPartUpdate
{
    /// <summary>
    /// Contains methods to invoke update on a {Linked Part} or on an {Edf File}.
    /// </summary>
    public interface ILinkedPartUpdate : IDisposable
    {
        /// <summary>
        /// Update all LinkedParts contained within edfFile.
        /// </summary>
        /// <param name="edfFullName">The FullName of Edf File.</param>
        /// <returns>If successful, true; otherwise, false.</returns>
        bool UpdateEDFFile(string edfFullName);

        /// <summary>
        /// Updates LinkedPart within panel payload.
        /// </summary>
        /// <param name="mainWindow">Panel object to be updated.</param>
        /// <returns>if successful update then it returns true, otherwise false.</returns>
        bool UpdatePanel(Panel mainWindow);

        /// <summary>
        /// Updates the associated linked part view when called by an external program.
        /// </summary>
        /// <param name="lptFile">The linked part file to be updated.</param>
        void UpdateLinkedPart(String lptFile);

        /// <summary>
        /// Gets the directory containing the Linked Part.
        /// </summary>
        string LinkedPartDirectory { get; }

        /// <summary>
        /// OnUpdateError event notifies the caller that an error has occurred when executing the update.
        /// </summary>
        event LinkedPartErrHandler OnUpdateError;

        /// <summary>
        /// LinkedPartIconRefreshed notifies the caller that the LinkedPart icon has been refreshed.
        /// </summary>
        event LinkedPartIconRefreshedEventHandler LinkedPartIconRefreshed;

        /// <summary>
        /// Clears cached content of LinkedPartFiles.
        /// </summary>
        void ClearCache();

        /// <summary>
        /// Called when the current or other application is want to commit the edf 
        /// to the storage after updating using this LinkedPartUpdate AP.
        /// </summary>
        /// <param name="edfFullName">Full Name of the EDF</param>
        /// <param name="commit">the flag whether to really commit the changes or not</param>
        bool CommitEdfUpdate(string edfFullName, bool commit);
    }
}
