/*
 * Brings linked part instances inside a graphic file, or inside another linked part file, up to
 * date with their source files in the linked part folder. A QueryLinkedParts over the same folder
 * finds which instances are stale and supplies fresh copies of their sources. Each stale instance
 * then goes through a fixed list of updaters, in order. EDF files are rewritten with a backup
 * whose path is kept until CommitEdfUpdate keeps or restores it, while linked part files are
 * regrouped, re-dated, saved and given a new icon. Where the code can carry on, problems reach
 * callers as OnUpdateError messages rather than as exceptions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Windows;
using System.Windows.Controls;
using Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Designer;
using Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Designer.Component;
using Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Designer.ComponentIterator;
using Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Module.Designer.Group;
using Welbetor.IA.iPCS.Platform.View.Graphic.Common.Persistency.FileLoader;
using Welbetor.IA.iPCS.Platform.View.Graphic.Common.LinkedPartUpdate.Iterator;

namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.LinkedPartUpdate
{
    internal class UpdateLinkedParts : ILinkedPartUpdate, IDisposable
    {
        private string _linkedPartFilesDir = string.Empty;
        private QueryLinkedParts _lpQuery;
        /// <summary>
        /// Applied, in the order added by InitializeLinkedPartUpdaters, to every stale linked part
        /// that UpdatePanel lets through.
        /// </summary>
        private IList<ILinkedPartUpdater> linkedPartUpdaterList = new List<ILinkedPartUpdater>();
        /// <summary>
        /// Null unless the app setting names a type that can be created and that implements the
        /// interface.
        /// </summary>
        private Interfaces.IPostProcessUpdateEdf postProcessUpdateEdf;
        // dictionary to store the updated edf fullname (key) and the backup full name
        // (Value) in a session. When a session is closed or during close of each file
        // (Save and close), respective entry from the dictionary is removed
        private Dictionary<string, string> graphicFileDictionary = new Dictionary<string, string>();

        public UpdateLinkedParts(string lpFolder)
        {
            _linkedPartFilesDir = lpFolder;
            // Query messages, such as a source dated before its copy, are forwarded to this
            // class's OnUpdateError subscribers.
            _lpQuery = new QueryLinkedParts(lpFolder);
            _lpQuery.OnQueryError += OnQueryError;
            try
            {
                // Makes the two component types report design mode. WPF throws ArgumentException
                // when metadata for a type is overridden a second time, as happens when a second
                // instance is built, and that case is ignored.
                DesignerProperties.IsInDesignModeProperty.OverrideMetadata(
                    typeof(DataLink.DataLinkComponent),
                    new FrameworkPropertyMetadata(true));
                DesignerProperties.IsInDesignModeProperty.OverrideMetadata(
                    typeof(GenericName.GenericNameComponent),
                    new FrameworkPropertyMetadata(true));
            }
            catch (ArgumentException)
            {
            }

            InitializeLinkedPartUpdaters();
            InitializeEdfPostProcessHandler();
        }

        private void InitializeEdfPostProcessHandler()
        {
            try
            {
                // The setting holds a type name for Type.GetType. An unknown name gives null,
                // Activator then throws, and the catch logs it. A type that does not implement
                // IPostProcessUpdateEdf leaves the field null, and post-processing is skipped.
                var postProcessClassName = ConfigurationManager.AppSettings["LinkedPartPostProcessEdf"];
                if (!string.IsNullOrEmpty(postProcessClassName))
                {                  
                    var type = Type.GetType(postProcessClassName);
                    postProcessUpdateEdf = Activator.CreateInstance(type) as Interfaces.IPostProcessUpdateEdf;
                }
            }
            catch (System.Exception e)
            {
               Logger.Instance.Warn("Failed to instantiate EDF post process updater", e);
            }
        }

        private void InitializeLinkedPartUpdaters()
        {
            linkedPartUpdaterList.Add(new AppearanceUpdater());
            linkedPartUpdaterList.Add(new MagnificationUpdater());
            linkedPartUpdaterList.Add(new LayerIdUpdater());
            linkedPartUpdaterList.Add(new AttachedPropertyUpdater());
            linkedPartUpdaterList.Add(new ReplaceInstanceUpdater());
            linkedPartUpdaterList.Add(new ConnectionPointUpdater());
            linkedPartUpdaterList.Add(new DataLinkModifierUpdater());
            linkedPartUpdaterList.Add(new GenericNameBindingUpdater());
            linkedPartUpdaterList.Add(new ParentGroupUpdater());
        }

        public event LinkedPartErrHandler OnUpdateError;
        public event LinkedPartIconRefreshedEventHandler LinkedPartIconRefreshed;

        /// <summary>
        /// Re-raises with the original sender, the QueryLinkedParts instance, not this object.
        /// </summary>
        private void OnQueryError(object sender, LinkedPartErrorEventArgs args)
        {
            if (OnUpdateError != null)
                OnUpdateError(sender, args);
        }

        /// <summary>
        /// Returns true only when at least one linked part was updated and the file was rewritten.
        /// </summary>
        public bool UpdateEDFFile(string edfGraphicFile)
        {
            if (string.IsNullOrEmpty(edfGraphicFile))
                throw new LinkedPartException(Resources.InvalidArgument +
                                              "UpdateLinkedParts.UpdateEDFFile(string)");
            // if not a edf file, throw
            if (!FileLoader.IsFileSupported(edfGraphicFile))
                throw new LinkedPartException(string.Format(Resources.UnsupportedFileType,
                    edfGraphicFile));

            // read EDF file
            var mainWindow = FileIO.RetrievePanel(edfGraphicFile);
            // iterate through all content, update if required
            var needsSaving = UpdatePanel(mainWindow);
            // save . In the mean time create a backup of the original.         
            if (needsSaving)
            {
                // Writing with backup true returns the backup path. An EDF updated again before its
                // previous update is committed or rolled back keeps that first backup.
                var hasBackup = graphicFileDictionary.ContainsKey(edfGraphicFile);
                var backupFile = FileIO.WritePanel(edfGraphicFile, mainWindow, !hasBackup);
                if (!hasBackup)
                    graphicFileDictionary.Add(edfGraphicFile, backupFile);          
            }
            // cleanup
            TypeDescriptor.Refresh(mainWindow);
            // call this will clean up existing data.
            DoPostUpdateEdf(edfGraphicFile, mainWindow);
            // Disposed whether or not anything was saved. Post-processing runs before this, so it
            // still sees the loaded panel.
            GroupComponentHelper.Dispose(mainWindow);
                
            return needsSaving;
        }

        private void DoPostUpdateEdf(string edfGraphicFile, Panel mainWindow)
        {
            try
            {
                // Post-process failures are logged as warnings and never stop the update.
                if (postProcessUpdateEdf != null)
                {
                    postProcessUpdateEdf.DoPostProcess(edfGraphicFile, mainWindow as Canvas);
                }
            }
            catch(System.Exception e)
            {
                Logger.Instance.Warn("Error in executing post process update edf", e);
            }
        }
        
        /// <summary>
        /// The dictionary entry is removed whatever FileIO reports, so a later UpdateEDFFile for
        /// the same file starts a new backup.
        /// </summary>
        public bool CommitEdfUpdate(string edfFullName, bool commit)
        {
            // parameter checks are performed in the FileIO methods.
            var backupFile = GetBackupFile(edfFullName);
            var result = FileIO.CommitEdfUpdate(edfFullName, backupFile, commit);
            // this info (the original and the backup) is not required once the 
            // edf is updated.
            graphicFileDictionary.Remove(edfFullName);

            return result;
        }

        /// <summary>
        /// When no entry exists, TryGetValue sets backupFile to null, overwriting the empty
        /// default, and that null is passed on to FileIO.
        /// </summary>
        private string GetBackupFile(string edfFullName)
        {
            var backupFile = string.Empty;
            graphicFileDictionary.TryGetValue(edfFullName, out backupFile);

            return backupFile;
        }

        /// <summary>
        /// Works on any panel, whether a loaded EDF or a linked part. Returns true once any stale
        /// part is let through to the updaters, even if some updaters then raise warnings.
        /// </summary>
        public bool UpdatePanel(Panel mainWindow)
        {
            if (mainWindow == null)
                throw new LinkedPartException(Resources.InvalidArgument +
                                              "UpdateLinkedParts.UpdatePanel(Panel)");

            var needsSaving = false;
            var hasUnsupportedContentInNestedLinkedPart = false;
            // Remembers, per container type and parent part name, whether unsupported content was
            // found, so repeated instances are only checked once.
            var linkedPartInContainerHelper = new LinkedPartInContainerHelper();

            // Shared by every updater data object built below, and cleaned up after the loop.
            var nonVisualComponentsData = new NonVisualComponentsData(mainWindow);
            foreach (var linkedPartUpdaterData in GetTopLevelLinkedPartsToUpdate(mainWindow, nonVisualComponentsData))
            {
                /*
                 * Any Linked Parts that are not unsupported should be updated.
                 * Hence check is only performed if the container is a parent Linked Part.
                 * Additionally, note that, containers are user-placed objects. The container is only null 
                 * when linked part is placed directly on EDF.
                 */
                if (linkedPartUpdaterData.Container != null)
                {
                    // The helper's memo is keyed on this part name together with the container
                    // type.
                    var unsupportedParentLpInfo = linkedPartUpdaterData.UpdatedLinkedPart.Information as LinkedPartInformation;
                    Type containerType = linkedPartUpdaterData.Container.GetType();

                    bool containsUnsupportedComponent;
                    /* If a parent LPT has already been checked and no unsupported content is found, no need to check 
                       other LPTs of the same type. 
                     */
                    if (!linkedPartInContainerHelper.IsCheckedAlready(containerType, unsupportedParentLpInfo.Name, out containsUnsupportedComponent))
                    {
                        // First instance of this container and part pair: when the helper finds
                        // unsupported content, the part is reported and skipped.
                        if (linkedPartInContainerHelper.ContainsUnsupportedComponent(linkedPartUpdaterData.UpdatedLinkedPart, containerType))
                        {
                            hasUnsupportedContentInNestedLinkedPart = true;
                                
                            TriggerErrorMsg(
                                string.Format(Resources.UnsupportedComponentsInLinkedPart,
                                              unsupportedParentLpInfo.Name, containerType.Name));
                            continue;
                        }
                    }
                    else
                    {
                        // Later instances reuse the earlier result and are skipped silently, so
                        // the message appears once per pair.
                        if (containsUnsupportedComponent)
                            continue;
                    }                     
                }

                needsSaving = true;

                foreach (var updater in linkedPartUpdaterList)
                {
                    try
                    {
                        // A LinkedPartWarningException from one updater is reported and the
                        // remaining updaters still run; any other exception leaves the loop.
                        updater.Update(linkedPartUpdaterData);
                    }
                    catch (LinkedPartWarningException e)
                    { 
                        TriggerErrorMsg(e.Message);
                    }
                }               

                // Released only after every updater has run on this part.
                GroupComponentHelper.Dispose(linkedPartUpdaterData.OriginalLinkedPart);
            }
            nonVisualComponentsData.CleanUp();

            // The no-update message is held back when parts were skipped for unsupported content,
            // because that case has already reported its own error.
            if (!needsSaving && !hasUnsupportedContentInNestedLinkedPart)
                TriggerErrorMsg(Resources.NoUpdateRequired);

            return needsSaving;
        }

        private IEnumerable<LinkedPartUpdaterData> GetTopLevelLinkedPartsToUpdate(Panel mainWindow, NonVisualComponentsData nonVisualComponentsData)
        {
            // All stale parts are gathered before UpdatePanel applies any updater to them.
            List<LinkedPartUpdaterData> updatedLinkedPartInfo = new List<LinkedPartUpdaterData>();

            var iterator = ComponentIteratorFactory.CreateIterator<ILinkedPartIterator>(mainWindow);
            foreach (var lp in iterator.LinkedParts)
            {
                // NOTE (below): Although stated as top level linked part, it is not always true. 
                // For eg: EDF->CP->GP->LP1->LP2;
                // Always use the container to track parents. DO NOT TRACK PARENT via parent graphics.
                try
                {
                    // Resolving the source can fail. A missing file becomes a message to the user
                    // naming the part, other linked part errors are only logged, and in both cases
                    // the part is left out.
                    if (_lpQuery.CheckIfUpdateRequired(lp))
                    {
                        var container = iterator.GetParentContainer(lp);
                        updatedLinkedPartInfo.Add(CreateLinkedPartUpdateData(mainWindow, container, nonVisualComponentsData, lp));
                    }
                }
                catch (LinkedPartFileNotFoundException)
                {
                    TriggerErrorMsg(CreateMissingLinkedPartMessage(lp));
                }
                catch (LinkedPartException e)
                {
                    Logger.Instance.Info("Error in GetTopLevelLinkedPartsToUpdate.", e);
                }
            }

            return updatedLinkedPartInfo;
        }

        private string CreateMissingLinkedPartMessage(GroupComponent originalLinkedPart)
        {
            var linkedPartInfo = originalLinkedPart.Information as LinkedPartInformation;
            return string.Format(Resources.MissingLinkedPart, linkedPartInfo.Name);
        }


        private LinkedPartUpdaterData CreateLinkedPartUpdateData(Panel rootPanel, IComponentContainer container,
                                                                 NonVisualComponentsData nonVisualComponentsData,
                                                                 GroupComponent originalLinkedPart)
        {
            // The source copy is a fresh instance, so updaters can take content from it without
            // touching the query cache.
            var originalGc = _lpQuery.GetOriginalGcCopy(originalLinkedPart);

            return new LinkedPartUpdaterData(rootPanel, nonVisualComponentsData, originalLinkedPart, originalGc)
            {
                Container = container
            };
        }

        public void UpdateLinkedPart(string lpName)
        {
            var startTime = DateTime.Now;
            Logger.Instance.Trace("UpdateLinkedParts::UpdateLinkedPart, starting ( " + lpName + ")");
            // Checked after the trace line above, so an empty name is still logged before the
            // exception.
            if (string.IsNullOrEmpty(lpName))
                throw new ArgumentNullException("lptFile");

            string fullpath = string.Empty;
            // A name that does not resolve to a file is ignored without any message.
            if (_lpQuery.Exists(lpName, ref fullpath))
            {
                // open lp file passed and apply update.
                var lpPanel = FileIO.RetrieveLinkedPart(fullpath);
                // if an update has been performed, save the lpt file
                var needsSaveUpdate = UpdatePanel(lpPanel);
                if (needsSaveUpdate)
                {
                    // Children are collected before ungrouping and then regrouped into the same
                    // panel, so its bounds are recomputed from the updated content.
                    var childComponents = GroupComponentHelper.GetAllComponentsOnGroupComponent(lpPanel);
                    // Take the LPT out of the group. 
                    GroupComponentHelper.Ungroup(lpPanel);

                    // Refresh the size of the LP.
                    GroupComponentHelper.Group(childComponents, lpPanel);
                    // BeginInit/EndInit, Measure, Arrange and UpdateLayout force a layout pass, so
                    // Width and Height hold the new size when they are read below.
                    lpPanel.BeginInit();
                    lpPanel.EndInit();
                    lpPanel.Measure(new Size(lpPanel.Width, lpPanel.Height));
                    lpPanel.Arrange(new Rect(lpPanel.DesiredSize));
                    // Fix for 925 
                    lpPanel.UpdateLayout();

                    var lpModuleInformation = lpPanel.Information as LinkedPartInformation;
                    // The recomputed size is stored as the part's original size.
                    lpModuleInformation.OriginalHeight = lpPanel.Height;
                    lpModuleInformation.OriginalWidth = lpPanel.Width;

                   // Fix for 3178 
                    lpModuleInformation.LastModifiedDateTime = LinkedPartInformation.GetCurrentDate();
                  
                    // Save the updated linked part between this time.
                    DateTime tempTime = DateTime.Now;
                    // Written after the date stamp, so the saved file carries a new
                    // LastModifiedDateTime. Every graphic quoting this part will then compare
                    // unequal in CompareForUpdate.
                    FileIO.WritePanel(fullpath, lpPanel);
                    TimeSpan takenTime = (DateTime.Now - tempTime);
                    Logger.Instance.Trace("UpdateLinkedParts::UpdateLinkedPart, Time taken for WritePanel ( " + lpName + " ): " + takenTime.TotalMilliseconds.ToString());

                    tempTime = DateTime.Now;
                    // Generate an icon
                    var lpUri = new Uri(fullpath);
                    // The icon is regenerated from the panel in memory, and listeners are then
                    // told which file's icon changed.
                    LpIconHelper.UpdateLinkedPartIcon(lpUri, lpPanel);
                    takenTime = (DateTime.Now - tempTime);
                    Logger.Instance.Trace("UpdateLinkedParts::UpdateLinkedPart, Time taken for IconGeneration ( " + lpName + " ): " + takenTime.TotalMilliseconds.ToString());

                    RaiseIconRefreshedMsg(lpUri);

                    TimeSpan actualTimeTaken = (DateTime.Now - startTime);
                    Logger.Instance.Trace("UpdateLinkedParts::UpdateLinkedPart, Total time taken for ( " + lpName + " ): " + actualTimeTaken.TotalMilliseconds.ToString());
                }
                // Disposed whether or not an update happened.
                GroupComponentHelper.Dispose(lpPanel);
            }

        }

        public string LinkedPartDirectory { get { return _linkedPartFilesDir; } }

        public void ClearCache()
        {
            // Releases the cached source parts held by the query and forces a rescan of the folder
            // on the next lookup.
            _lpQuery.ClearCache();
        }

        public void Dispose()
        {
            ClearCache();
            GC.SuppressFinalize(this);
        }

        ~UpdateLinkedParts()
        {
            // Runs the same cleanup when Dispose was never called.
            Dispose();
        }

        private void TriggerErrorMsg(string errMsg)
        {
            // Subscribers are called synchronously; with none attached, the message is dropped.
            if(OnUpdateError != null)      
                OnUpdateError.Invoke(this, new LinkedPartErrorEventArgs(errMsg));
        }

        private void RaiseIconRefreshedMsg(Uri lpFullPathUri)
        {
            if(LinkedPartIconRefreshed != null)
                LinkedPartIconRefreshed.Invoke(new LinkedPartIconRfrhEvtArgs(lpFullPathUri));
        }
    }

    /// <summary>
    /// Wraps linked part failures, with the underlying exception as inner exception where one
    /// exists.
    /// </summary>
    public class LinkedPartException : Exception.GraphicSystemException
    {
        public LinkedPartException(string s)
            : base(s)
        {}

        public LinkedPartException(string msg, System.Exception ex)
            : base(msg, ex)
        { }
    }

    /// <summary>
    /// Carries one message string to OnQueryError and OnUpdateError subscribers.
    /// </summary>
    public class LinkedPartErrorEventArgs : EventArgs
    {
        private string errMsg = string.Empty;

        public LinkedPartErrorEventArgs(string msg)
            : base()
        {
            errMsg = msg;
        }

        public string ErrorMessage
        {
            get { return errMsg; }
        }
    }
}
