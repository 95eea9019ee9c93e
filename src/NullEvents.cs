using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.LinkedPartUpdate
{
    #region Null Implementations
    /// <summary>
    /// Class with Null Implementation for LinkedPart Query
    /// </summary>
    /// <remarks>
    /// Implements <see cref="ILinkedPartQuery"/> interface
    /// </remarks>
    internal class NullQueryLinkedParts : ILinkedPartQuery
    {
        /// <summary>
        /// Null implementation, raises the directory not found error
        /// </summary>
        /// <param name="parent">Panel parameter</param>
        /// <returns>always false</returns>
        public bool HasLinkedPart(Panel parent)
        {
            this.RaiseErrorMsg(Resources.LpDirNotFound);
            return false;
        }

        /// <summary>
        /// Null implementation, raises the directory not found error
        /// </summary>
        /// <param name="edfFullPath">graphic file path</param>
        /// <returns>always false</returns>
        public bool IsUpdateRequired(string edfFullPath)
        {
            this.RaiseErrorMsg(Resources.LpDirNotFound);
            return false;
        }
        /// <summary>
        /// Null implementation, raises the directory not found error
        /// </summary>
        /// <param name="mainPanel">Panel parameter</param>
        /// <returns>always false</returns>
        public bool IsUpdateRequired(Panel mainPanel)
        {
            this.RaiseErrorMsg(Resources.LpDirNotFound);
            return false;
        }

        /// <summary>
        /// Null implementation, raises the directory not found error
        /// </summary>
        /// <param name="lpFullPath">linked part path</param>
        /// <returns>always null</returns>
        public Node RetrieveLinkedPartInfo(string lpFullPath)
        {
            this.RaiseErrorMsg(Resources.LpDirNotFound);
            return null;
        }

        /// <summary>
        /// Null implementation, raises the directory not found error
        /// </summary>
        /// <param name="lpFullPath">linked part path</param>
        /// <returns>always null</returns>
        public Node RetrieveNestedLinkedPartInfo(string lpFullPath)
        {
            this.RaiseErrorMsg(Resources.LpDirNotFound);
            return null;
        }

        /// <summary>
        /// Null implementation, raises the directory not found error
        /// </summary>
        /// <returns>always null</returns>
        public string[] RetrieveAllLinkedParts()
        {
            this.RaiseErrorMsg(Resources.LpDirNotFound);
            return null;
        }

        /// <summary>
        /// Null implementation, raises the directory not found error
        /// </summary>
        /// <param name="nameOfLP">linked part name</param>
        /// <returns>always false</returns>
        public bool Exists(string nameOfLP)
        {
            this.RaiseErrorMsg(Resources.LpDirNotFound);
            return false;
        }

        /// <summary>
        /// Null implementation, raises the directory not found error
        /// </summary>
        /// <param name="nameOfLP">linked part name</param>
        /// <param name="lpFilePath">linked part file path</param>
        /// <returns>always false</returns>
        public bool Exists(string nameOfLP, ref string lpFilePath)
        {
            this.RaiseErrorMsg(Resources.LpDirNotFound);
            return false;
        }

        /// <summary>
        /// Null implementation, raises the directory not found error
        /// </summary>
        /// <param name="graphicFileFullPath">graphic file path</param>
        /// <param name="topLpFullNames">set to null</param>
        /// <param name="quotedLpUpdateReqd">set to null</param>
        public void RetrieveTopLevelLinkedParts(string graphicFileFullPath, out List<string> topLpFullNames, out List<bool> quotedLpUpdateReqd)
        {
            this.RaiseErrorMsg(Resources.LpDirNotFound);
            topLpFullNames = null;
            quotedLpUpdateReqd = null;
        }

        /// <summary>
        /// Null implementation, raises the directory not found error
        /// </summary>
        public string LinkedPartDirectory
        {
            get 
            {
                this.RaiseErrorMsg(Resources.LpDirNotFound);
                return null;
            }
        }
        public event LinkedPartErrHandler OnQueryError;

        /// <summary>
        /// Empty Body
        /// </summary>
        public void ClearCache()
        {
        }
        /// <summary>
        /// Method to raise error message
        /// </summary>
        /// <param name="errMsg">error message</param>
        private void RaiseErrorMsg(string errMsg)
        {
            // Raised only when a handler is attached; otherwise the error is silent and only the
            // false or null result is seen.
            if (this.OnQueryError != null)
            {
                this.OnQueryError(this, new LinkedPartErrorEventArgs(errMsg));
            }
        }
    }

    /// <summary>
    /// Class with Null Implementation for LinkedPart Update
    /// </summary>
    /// <remarks>
    /// Implements <see cref="ILinkedPartUpdate"/> interface
    /// </remarks>
    internal class NullUpdateLinkedParts : ILinkedPartUpdate, IDisposable
    {
        /// <summary>
        /// Null implementation, raises the directory not found error
        /// </summary>
        /// <param name="edfGraphicFile">graphic file path</param>
        /// <returns>always false</returns>
        public bool UpdateEDFFile(string edfGraphicFile)
        {
            this.RaiseErrorMsg(Resources.LpDirNotFound);
            return false;
        }
        
        /// <summary>
        /// Null implementation, raises the directory not found error
        /// </summary>
        /// <param name="mainWindow">Panel parameter</param>
        /// <returns>always false</returns>
        public bool UpdatePanel(Panel mainWindow)
        {
            this.RaiseErrorMsg(Resources.LpDirNotFound);
            return false;
        }
        /// <summary>
        /// Null implementation, raises the directory not found error
        /// </summary>
        /// <param name="lptFile">linked part file</param>
        public void UpdateLinkedPart(string lptFile)
        {
            this.RaiseErrorMsg(Resources.LpDirNotFound);
        }


        /// <summary>
        /// Null implementation, raises the directory not found error
        /// </summary>
        public string LinkedPartDirectory
        {
            get 
            {
                this.RaiseErrorMsg(Resources.LpDirNotFound);
                return null;
            }
        }
        public event LinkedPartErrHandler OnUpdateError;

        /// <summary>
        /// Empty body
        /// </summary>
        public void ClearCache()
        {
        }

        /// <summary>
        /// Empty Body
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Returns false without raising an error, unlike the other members.
        /// </summary>
        public bool CommitEdfUpdate(string edfFullName, bool commit)
        {
            return false;
        }
        /// <summary>
        /// Method to raise error message
        /// </summary>
        /// <param name="errMsg">error message</param>
        private void RaiseErrorMsg(string errMsg)
        {
            if (this.OnUpdateError != null)
            {
                this.OnUpdateError(this, new LinkedPartErrorEventArgs(errMsg));
            }
        }

        public event LinkedPartIconRefreshedEventHandler LinkedPartIconRefreshed;

        /// <summary>
        /// No member of this class calls it, so LinkedPartIconRefreshed is never raised from here.
        /// </summary>
        private void RaiseIconRefreshedMsg(Uri lpFullPathUri)
        {
            if (this.LinkedPartIconRefreshed != null)
            {
                this.LinkedPartIconRefreshed(new LinkedPartIconRfrhEvtArgs(lpFullPathUri));
            }
        }
    }
    #endregion

}
