using System.IO;
using System.Text.RegularExpressions;
using EDFAccessor = Welbetor.IA.iPCS.Platform.View.Graphic.Common.Persistency.FileSystem;
using Welbetor.IA.iPCS.Platform.View.Graphic.Common.GrFileRevUpEngine.DataModel;
using G2Com = Welbetor.IA.iPCS.Platform.View.Graphic.Common.Persistency;
using YGFileAccessor = Welbetor.IA.iPCS.Platform.View.Graphic.Common.Persistency.FileAccessor;
using Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Designer.Component;
using System.Windows.Controls;
using System;
using Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Module.Designer.Group;
using System.Windows.Markup;
using Welbetor.IA.iPCS.Platform.View.Graphic.Common.Persistency.Exception;

namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.LinkedPartUpdate
{
    /// <summary>
    /// An utility class for handling I/O for a file
    /// </summary>
    internal class FileIO
    {
        #region Data Members

        /// <summary>
        /// One accessor is shared by all calls and set up once in the static constructor.
        /// </summary>
        private static YGFileAccessor.IFileAccessor fileAccessor;

        private FileIO() { }
        #endregion

        static FileIO()
        {            
            fileAccessor = (new YGFileAccessor.FileAccessorCreatorFactory()).GetFileAccessor(YGFileAccessor.FileAccessorType.FileAccessor);
        }
        /// <summary>
        /// Read the information from linked part file specified by the FullPathOfLP.
        /// </summary>
        /// <param name="fullPathOfLP">Full path of linked part.</param>
        /// <returns>Information of linked part.</returns>
        /// <exception cref="LinkedPartException">if linked part can not be accessed or corrupted</exception>
        public static GroupComponent RetrieveLinkedPart(string fullPathOfLP)
        {
            GroupComponent lpMainCanvas = null;
            YGFileAccessor.IFileObject lpFileObj = null;
            // Used only in error messages, so they show the part name and not the full path.
            string lpFileName = Path.GetFileNameWithoutExtension(fullPathOfLP);
            try
            {
                lpFileObj = fileAccessor.Open(fullPathOfLP,
                                              FileAccess.Read,
                                              FileShare.ReadWrite); // can be opened while LP is opened in another process
                fileAccessor.Read(ref lpFileObj);
                lpMainCanvas = lpFileObj.MainCanvas as GroupComponent;
            }
            catch (G2Com.Exception.FileAccessorException fileEx)
            {
                throw new LinkedPartException(String.Format(Resources.ErrLpFileAccess, lpFileName), fileEx);
            }
            catch (XamlParseException xEx)
            {
                throw new LinkedPartException(String.Format(Resources.ErrLpFileAccess, lpFileName), xEx);
            }
            finally
            {
                if (null != lpFileObj)
                {
                    // The file is closed whether or not the read worked, before the content is
                    // checked.
                    fileAccessor.Close(lpFileObj);
                }
            }

            // A readable file whose root is not a GroupComponent holding LinkedPartInformation is
            // still rejected as not being a linked part.
            if (null == lpMainCanvas || !(lpMainCanvas.Information is LinkedPartInformation))
            {
                throw new LinkedPartException(String.Format(Resources.InvalidLinkedPart, fullPathOfLP));
            }

            return lpMainCanvas;
        }

        /// <summary>
        /// Read the panel from a file
        /// </summary>
        /// <param name="fullFilePath">The full path with file name and extension</param>
        /// <returns>Panel that read from the file</returns>
        public static Panel RetrievePanel(string fullFilePath)
        {
            Panel panel;

            YGFileAccessor.IFileObject lpFileObj = null;
            try
            {
                lpFileObj = fileAccessor.Open(fullFilePath,
                                              FileAccess.Read,
                                              FileShare.ReadWrite); // can be opened while file is opened in another process
                fileAccessor.Read(ref lpFileObj);

                // Throws when the revision cannot be edited, when an upgrade could not be saved,
                // or when the content was changed by an upgrade; in each case no panel is
                // returned.
                ValidateFileRevision(lpFileObj.FileUpdateResult);

                // return content
                panel = lpFileObj.MainCanvas;
            }
            finally
            {
                // Only file-accessor failures from reading propagate as they are; they are not
                // wrapped here.
                if (null != lpFileObj)
                {
                    fileAccessor.Close(lpFileObj);
                }
            }

            return panel;
        }

        /// <summary>
        /// validate the update of linked part file
        /// </summary>
        /// <param name="updateResult">update result.</param>
        private static void ValidateFileRevision(GrUpdateResult updateResult)
        {
            //PBI1493120: file not editable
            if (!updateResult.IsValidRevision)
            {
                throw new LinkedPartException(String.Format(Resources.ErrInvalidFileRevision, updateResult.Description));
            }

            //PBI1729391: version is updated but failed to be saved.
            if (!updateResult.IsUpdateSuccessfull)
            {
                // failed to write,
                throw new LinkedPartException(Resources.ErrOpenFail + Environment.NewLine + updateResult.Description);
            }

            //PBI1707668,1709297: file is updated but saved successfully, access denied.
            if (updateResult.IsContentChanged)
            {
                throw new LinkedPartException(Resources.ErrOldRevision);
            }
        }

        /// <summary>
        /// Save panel back to file
        /// </summary>
        /// <param name="fullFilePath">The full path with file name, type and version</param>
        /// <param name="iPanel">The panel to be saved</param>
        /// <exception cref="EDFException">when file update fails</exception>
        public static void WritePanel(string fullFilePath, Panel iPanel)
        {
            WritePanel(fullFilePath, iPanel, false);
        }

        /// <summary>
        /// Save panel back to file with option to create backup
        /// </summary>
        /// <param name="fullFilePath">The full path with file name, type and version</param>
        /// <param name="iPanel">The panel to be saved</param>
        /// <param name="createBackup">true to create backup</param>
        /// <returns>back up file path</returns>
        /// <exception cref="EDFException">when file update fails</exception>
        public static string WritePanel(string fullFilePath, Panel iPanel, bool createBackup)
        {
            YGFileAccessor.IFileObject lpFileObj = null;
            string bkFilePath = string.Empty;
            try
            {
                lpFileObj = fileAccessor.Open(fullFilePath,
                                              FileMode.Open,
                                              FileAccess.ReadWrite,
                                              FileShare.ReadWrite); // can be opened while file is opened in another process

                // A panel that is not a Canvas becomes null here.
                lpFileObj.MainCanvas = iPanel as Canvas; // always present as Group-Component is maintained as root element in Linked Part File.

                fileAccessor.Write(lpFileObj, createBackup);
                // Empty unless a backup was requested and produced; pass this path to
                // CommitEdfUpdate later.
                bkFilePath = lpFileObj.BackupFileName;
            }
            finally
            {
                if (null != lpFileObj)
                {
                    fileAccessor.Close(lpFileObj);
                }
            }
            return bkFilePath;
        }

        /// <summary>
        /// Commit or rollback the edf update
        /// If commit, backup file is renamed to file name of GR module
        /// If rollback, backup file is renamed to its original file name
        /// </summary>
        /// <param name="origPath">Original file path</param>
        /// <param name="backupPath">Backup file path</param>
        /// <param name="commit">true to commit, false to rollback</param>
        /// <returns>true if successful</returns>
        public static bool CommitEdfUpdate(string origPath, string backupPath, bool commit)
        {
            // False with no backup means nothing could be committed or rolled back; the original
            // file is not touched.
            if (string.IsNullOrEmpty(backupPath))
            {
                return false;
            }

            if (!File.Exists(backupPath))
            {
                return false;
            }

            bool retval = true;

            YGFileAccessor.IFileObject bkFileObj = null;
            try
            {
                bkFileObj = fileAccessor.Open(backupPath,
                                              FileAccess.ReadWrite,
                                              FileShare.ReadWrite);

                // Commit only deletes the backup, keeping the new content; rollback first copies
                // the backup content over the original.
                if (!commit)
                {
                    fileAccessor.Read(ref bkFileObj); //need to read back main component
                    retval = RollBack(bkFileObj, origPath);
                }

                // A failed rollback keeps the backup, which then holds the only copy of the content.
                if (retval)
                {
                    fileAccessor.Remove(bkFileObj);
                }
            }
            catch (System.Exception)
            {
                retval = false;
            }
            finally
            {
                if (null != bkFileObj)
                {
                    fileAccessor.Close(bkFileObj);
                }
            }

            return retval;
        }

        /// <summary>
        /// rollback content to orginal file
        /// </summary>
        /// <param name="bkFileObj">Backup file object</param>
        /// <param name="origFilePath">Original file path</param>
        /// <returns>true if successful</returns>
        private static bool RollBack ( YGFileAccessor.IFileObject bkFileObj, string origFilePath)
        {
            bool retval = true;

            YGFileAccessor.IFileObject origFileObj = null;
            try
            {
                origFileObj = fileAccessor.Open(origFilePath,
                                              FileAccess.ReadWrite,
                                              FileShare.ReadWrite);

                // The original is removed before the copy, so if the copy fails the original is
                // gone and the caller keeps the backup.
                fileAccessor.Remove(origFileObj);

                fileAccessor.Close(origFileObj);

                fileAccessor.Copy(bkFileObj, origFilePath);
            }
            catch (System.Exception)
            {
                retval = false;
            }
            finally
            {
                if (null != origFileObj)
                {
                    fileAccessor.Close(origFileObj);
                }
            }
            return retval;
        }

    }
}
