/*
 * Answers questions about linked part files kept under one folder: whether a part exists, which
 * linked parts a graphic or a part quotes, and whether each quoted instance is out of date with
 * its source file. Names are turned into paths by a case-insensitive substring search over a list
 * of files. That list is scanned recursively once and then reused. Source parts read from disk are
 * kept in a cache keyed by path. ClearCache disposes the cached parts and drops the file list, so
 * the next lookup rescans the folder. A quoted instance is out of date when the
 * LastModifiedDateTime of its source differs from the one stored on the copy, and a copy dated
 * later than its source is reported through OnQueryError.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Common;
using Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Designer.Component;
using Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Module.Designer.Group;
using Welbetor.IA.iPCS.Platform.View.Graphic.Common.Persistency.FileSystem;
using Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Designer.ComponentIterator;
using Welbetor.IA.iPCS.Platform.View.Graphic.Common.LinkedPartUpdate.Iterator;
using System.Linq;

namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.LinkedPartUpdate
{
    internal class QueryLinkedParts : ILinkedPartQuery
    {
        #region DATA MEMBERS
            
        /// <summary>
        /// Starting size only; the dictionary grows past 150 entries when more parts are loaded.
        /// </summary>
        private const int InitialLpCacheCapacity = 150;
        /// <summary>
        /// Full paths of the linked part files under the folder, filled lazily by
        /// RetrieveAllLinkedParts. Null means the folder has not been scanned yet, or the list was
        /// cleared, and GetLpFullPath then triggers a rescan.
        /// </summary>
        private string[] linkedPartFilenames;
        /// <summary>
        /// Source linked parts keyed by the exact path string used to load them. Entries live until
        /// ClearCache disposes them, so every caller asking for the same path gets the same
        /// instance.
        /// </summary>
        private Dictionary<string, GroupComponent> _lpCache = new Dictionary<string, GroupComponent>(InitialLpCacheCapacity);
        private string _linkedPartFilesDir = string.Empty;
        #endregion DATA MEMBERS

        public QueryLinkedParts(string lpFolder)
        {
            // The folder is stored as given and not checked here. A bad path only surfaces on the
            // first directory scan, as a LinkedPartException.
            _linkedPartFilesDir = lpFolder;
        }

        /// <summary>
        /// Raised by RaiseMessageEvent when a source part is dated earlier than a quoted copy of
        /// it.
        /// </summary>
        public event LinkedPartErrHandler OnQueryError;

        ////////////////////////////////////////////////////////////////////
        //
        // ILinkedPartQuery Interface
        //
        ////////////////////////////////////////////////////////////////////
        #region PUBLICly used APIs
        /// <summary>
        /// Checks if a particular Linked Part exists.
        /// </summary>
        /// <param name="nameOfLP">Name of Linked Part</param>
        /// <returns>bool</returns>
        public bool Exists(string nameOfLP)
        {
            return Util.Exists(_linkedPartFilesDir, nameOfLP);
        }

        public bool Exists(string nameOfLP, ref string fullPath)
        {
            // fullPath is passed by ref so that Util can write the resolved path into it along
            // with the answer.
            return Util.Exists(_linkedPartFilesDir, nameOfLP, ref fullPath);
        }

        /// <summary>
        /// Identify linked part instances on the root panel
        /// </summary>
        /// <returns>bool. True if atleast one found, false if otherwise</returns>
        public bool HasLinkedPart(Panel parent)
        {
            // The public entry rejects a null panel, while SearchForLinkedParts quietly returns
            // false for one.
            if (parent == null)
                throw new ArgumentNullException();

            return SearchForLinkedParts(parent);
        }


        /// <summary>
        /// Retrieves an array of all the available linked parts
        /// </summary>
        public string[] RetrieveAllLinkedParts()
        {
            try
            {
                // Searches the folder and all its subfolders for the LPT extension and replaces
                // any earlier list. IOException and ArgumentException (for example an empty or
                // malformed folder path) are rewrapped as LinkedPartException; other exception
                // types pass through unchanged.
                linkedPartFilenames =
                    Directory.GetFiles(_linkedPartFilesDir,
                                       "*" + FileExtensions.LPT,
                                       SearchOption.AllDirectories);
            }
            catch (IOException ioe)
            {
                throw new LinkedPartException(ioe.Message, ioe);
            }
            catch (ArgumentException ex)
            {
                throw new LinkedPartException(ex.Message, ex);
            }
            return linkedPartFilenames;
        }


        /// <summary>
        /// Examines the graphic for any gruop component, that is linked parts.
        /// </summary>
        public void RetrieveTopLevelLinkedParts(string graphicFileFullPath, 
            out List<string> topLpNames, out List<bool> quotedLpUpdateReqd)
        {
            // A null or empty path is rejected before the output lists are created.
            if (graphicFileFullPath == null || graphicFileFullPath.Length == 0)
                throw new ArgumentException("Invalid graphic file name", "graphicFileFullPath");

            // Both lists are created before the early return below, so a graphic with no linked
            // parts yields two empty lists rather than nulls.
            topLpNames = new List<string>();
            quotedLpUpdateReqd = new List<bool>();

            //  Get lp info from edf
            var lpInfoList =
                LinkedPartInfoReader.ReadTopLevelLinkedParts(FileSystemHelper.
                                                             GetXamlFilePath(graphicFileFullPath));
            if (lpInfoList == null || lpInfoList.Count == 0)
                return;
            // check status of linked parts
            CheckStatusOfLinkedParts(lpInfoList, topLpNames, quotedLpUpdateReqd);

        }

        /// <summary>
        /// check if the associated linked partfile contains any child linked parts.
        /// If yes, return a 'Node' that contains an updated status for the current lp.
        /// and all its children. This Node can later be used to identify and update
        /// any linked part with in a linked part.
        /// </summary>
        /// <param name="lpFullPath"></param>
        /// <returns></returns>
        public Node RetrieveLinkedPartInfo(string lpFullPath)
        {
            // When the part has no nested linked parts, a childless node flagged as needing no
            // update is returned, so callers always get a node named after the file.
            var lpInfo = RetrieveNestedLinkedPartInfo(lpFullPath);
            if (lpInfo == null)
            {
                lpInfo = new Node(Path.GetFileNameWithoutExtension(lpFullPath), false);
            }
            return lpInfo;
        }

        public Node RetrieveNestedLinkedPartInfo(string lpFullPath)
        {
            if (String.IsNullOrEmpty(lpFullPath))
                throw new LinkedPartException("Invalid argument: linked part file");
            // The given path must itself be found, by substring, inside the scanned file list. A
            // path outside the linked part folder is reported as not found even if the file
            // exists.
            if (String.IsNullOrEmpty(GetLpFullPath(lpFullPath)))
            {
                throw new LinkedPartException(string.Format(Resources.FileNotFound, lpFullPath, _linkedPartFilesDir));
            }
            Node lpInfo = null;
            // read lpt file
            if(LinkedPartInfoReader.IsNestedLinkedPart(FileSystemHelper.GetXamlFilePath(lpFullPath)) == true)
            {
                // The root node is always created with false. Only its children carry update
                // flags, each computed against that child's own source file.
                lpInfo = new Node(Path.GetFileNameWithoutExtension(lpFullPath), false);

                // get lpt from cache or read file
                var panel = GetOriginalLpFromPath(lpFullPath);

                SearchForChildNodes(panel, lpInfo);
            }
            return lpInfo;
        }

        public string LinkedPartDirectory { get { return _linkedPartFilesDir; } }

        public void ClearCache()
        {
            // Each cached part is disposed before the dictionary is emptied. Dropping the file
            // list as well makes the next name lookup rescan the folder, which picks up added or
            // removed files.
            foreach (var gc in _lpCache.Values)
            {
                GroupComponentHelper.Dispose(gc);
            }
            _lpCache.Clear();
            linkedPartFilenames = null;
        }
        #endregion PUBLIC APIs

        #region INTERNAL Methods

        /// <summary>
        /// Reads the LinkedPartInformation of both components and defers to the date comparison. A
        /// component without it makes that overload throw LinkedPartException.
        /// </summary>
        private bool CompareForUpdate(GroupComponent gcOrig, GroupComponent gcQuoted)
        {
            var origInfo = gcOrig.Information as LinkedPartInformation;
            var quotedInfo = gcQuoted.Information as LinkedPartInformation;
            return CompareForUpdate(origInfo, quotedInfo);
        }
             
        /// <summary>
        /// Staleness is decided purely by whether the timestamps differ. Source later than the copy
        /// gives true, and identical dates give false. A source earlier than the copy also gives
        /// true, but first logs a warning and raises OnQueryError. ArgumentException or
        /// FormatException from parsing is rewrapped as LinkedPartException.
        /// </summary>
        private bool CompareForUpdate(LinkedPartInformation origInfo, LinkedPartInformation quotedInfo)
        {
            if (origInfo == null || quotedInfo == null)
                throw new LinkedPartException(Resources.NotLinkedPart);

            try
            {
                var origDate = Util.ParseDateTime(origInfo.LastModifiedDateTime);
                var quotedDate = Util.ParseDateTime(quotedInfo.LastModifiedDateTime);

                if (origDate < quotedDate)
                {

                    var msg = string.Format(Resources.WarnInvalidModifiedTime, origInfo.Name);
                    Logger.Instance.Warn(msg);
                    RaiseMessageEvent(msg);

                }

                // if (orig != quoted) => update reqd
                return origDate != quotedDate;
            }
            catch (ArgumentException e)
            {
                throw new LinkedPartException(e.Message, e);
            }
            catch (FormatException ex)
            {
                throw new LinkedPartException(ex.Message, ex);
            }
        }

        private string GetLpFullName(GroupComponent gcQuotedLP)
        {
            var lpInfo = gcQuotedLP.Information as LinkedPartInformation;
            if (lpInfo == null)
            {
                throw new LinkedPartException(Resources.NotLinkedPart);
            }
            return GetLpFullName(lpInfo.Name);
        }

        /// <summary>
        /// Builds a search of the form backslash + name + LPT extension, so a match has to start
        /// right after a path separator. For a part named Valve this matches ...\sub\Valve plus the
        /// extension, but not ...\BigValve plus the extension. When no file matches,
        /// LinkedPartFileNotFoundException is thrown.
        /// </summary>
        private string GetLpFullName(string lpName)
        {
            string search = string.Format(@"\{0}{1}", lpName, FileExtensions.LPT);
            string fullpath = GetLpFullPath(search);

            if (string.IsNullOrEmpty(fullpath))
            {
                throw new LinkedPartFileNotFoundException(string.Format(Resources.MissingLinkedPart, lpName));
            }
            return fullpath;
        }

        /// <summary>
        /// Scans the folder first if the list was cleared or never filled. It then returns the
        /// first entry, in scan order, whose path contains search, ignoring case under the current
        /// culture; Array.Find gives null when no entry does.
        /// </summary>
        private string GetLpFullPath(string search)
        {
            if (linkedPartFilenames == null)
            {
                RetrieveAllLinkedParts();
            }
            var result = string.Empty;
            if (linkedPartFilenames != null)
                result =
                    Array.Find(linkedPartFilenames,
                               target => target.IndexOf(search, StringComparison.CurrentCultureIgnoreCase) > -1);

            return result;
        }

        /// <summary>
        /// Only reads the stored name and never touches the file system, unlike GetLpFullName.
        /// </summary>
        private string GetLpName(GroupComponent gcQuotedLP)
        {
            var lpInfo = gcQuotedLP.Information as LinkedPartInformation;
            if (lpInfo == null)
                throw new LinkedPartException(Resources.NotLinkedPart);

            return lpInfo.Name;
        }
        /// <summary>
        /// Loads a source part once per path and serves later requests from the cache. If loading
        /// throws ArgumentException, it is logged and null is returned without caching anything, so
        /// the next call reads the file again.
        /// </summary>
        private GroupComponent GetOriginalLpFromPath(string lpPath)
        {
            try
            {
                GroupComponent panel = null;
                if (_lpCache.TryGetValue(lpPath, out panel))
                {
                    return panel;
                }
                else
                {
                    panel = FileIO.RetrieveLinkedPart(lpPath);
                    _lpCache.Add(lpPath, panel);
                }

                return panel;
            }
            // ArgumentNullException, NotSupportedException : Never thrown in this context
            catch (ArgumentException ex)
            {
                Logger.Instance.Warn(ex.Message, ex);
                return null;
            }
        }
        #endregion INTERNAL Methods

        #region Internal APIs
        /// <summary>
        /// Resolves the quoted instance's name to a source file, which throws
        /// LinkedPartFileNotFoundException when the file is missing. A source without a defined
        /// size never needs an update; otherwise the dates are compared.
        /// </summary>
        internal bool CheckIfUpdateRequired(GroupComponent gcQuoted)
        {
            // get orig from cache
            var lpFullName = GetLpFullName(gcQuoted);

            GroupComponent orig = GetOriginalLpFromPath(lpFullName);
            
            // A source with NaN width or height is treated as blank; its position and size are
            // logged with an empty parent name.
            if (IsEmptyLinkedPart(orig))
            {
                Logger.Instance.Info(string.Format(Resources.LphBlankChildMsg, string.Empty,
                    Canvas.GetLeft(orig), Canvas.GetTop(orig), orig.Width, orig.Height));
                return false;
            }
            
            return CompareForUpdate(orig, gcQuoted);
        }

        /// <summary>
        /// True only for a GroupComponent whose Information is a LinkedPartInformation; plain
        /// groups and null give false.
        /// </summary>
        internal static bool IsLinkedPartElement(UIElement element)
        {
            var result = false;
            if(element != null 
                && element is GroupComponent
                &&  (element as GroupComponent).Information != null
                && (element as GroupComponent).Information is LinkedPartInformation)
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Returns a new instance rebuilt by saving the cached source to XAML and loading it back.
        /// Callers can change or dispose it without touching the cache entry.
        /// </summary>
        internal GroupComponent GetOriginalGcCopy(GroupComponent gcQuotedLP)
        {
            if (gcQuotedLP == null)
                return null;
            
            string lpFullName = GetLpFullName(gcQuotedLP);
            
            return XamlParser.Load(XmlReader
                    .Create(new StringReader(XamlParser
                        .Save(GetOriginalLpFromPath(lpFullName))))) as GroupComponent;
        }

        #endregion

        #region Update Linkedpart
        /// <summary>
        /// Stops at the first linked part the iterator yields, so once one is found the cost does
        /// not grow with the number of parts.
        /// </summary>
        private bool SearchForLinkedParts(Panel parent)
        {
            bool result = false;

            if (parent == null)
                return result;

            var iterator = ComponentIteratorFactory.CreateIterator<ILinkedPartIterator>(parent);
            foreach (var lp in iterator.LinkedParts)
            {
                result = true;
                break;
            }
            return result;
        }

        /// <summary>
        /// Check and update the linked part quoted by its children
        /// </summary>
        /// <param name="gcParent"></param>
        /// <param name="parentNode"></param>
        private void SearchForChildNodes(Panel gcParent, Node parentNode)
        {
            // Builds the tree depth first. Each linked part child becomes a node under parentNode,
            // and that child's own content is searched beneath the new node. Ordinary panels are
            // descended without a node of their own, so their linked parts attach to the nearest
            // linked-part ancestor.
            if (gcParent == null || parentNode == null)
                return;

            foreach (var element in gcParent.Children)
            {
                if (IsLinkedPartElement(element as UIElement))
                {
                    var gcElement = element as GroupComponent;
                    // Read outside the try so the name is still available for the fallback node in
                    // the catch.
                    var lpName = GetLpName(gcElement);
                    Node child = null;
                    try
                    {
                        // Recursion goes into the quoted instance gcElement, not the cached
                        // source, so nested flags reflect what the graphic itself contains.
                        var lpFullName = GetLpFullName(gcElement);

                        var orig = GetOriginalLpFromPath(lpFullName);
                        if (IsEmptyLinkedPart(orig) == false)
                        {
                            var needsUpdate = CompareForUpdate(orig, element as GroupComponent);
                            child = new Node(lpName, needsUpdate);
                            SearchForChildNodes(gcElement, child);
                        }
                        else
                        {
                            // Blank source: a parent name is logged only when the parent is itself
                            // a group.
                            var parentLpName = string.Empty;
                            if(gcParent is GroupComponent)
                            {
                                parentLpName = (gcParent as GroupComponent).DisplayName;
                            }
                            Logger.Instance.Info(string.Format(Resources.LphBlankChildMsg, parentLpName,
                                Canvas.GetLeft(orig), Canvas.GetTop(orig), orig.Width, orig.Height));
                            child = new Node(lpName, false);                            
                        }

                    }
                    catch (LinkedPartException ex)
                    {
                        Logger.Instance.Info(ex.Message);
                        // file not found. This will mean creation of default LP
                        // Log this msg
                        child = new Node(lpName, false);
                    }

                    // Each linked part child that gets through the try, or through its catch, adds
                    // exactly one node.
                    parentNode.AddChildNode(child);
                }
                else if (element is Panel)
                {
                    // iterate
                    SearchForChildNodes(element as Panel, parentNode);
                }
            }
            return;
        }

        /// <summary>
        /// A NaN Height or Width means the source has no set size, and it is then counted as empty.
        /// A source sized 0 by 0 does not count as empty under this check.
        /// </summary>
        private bool IsEmptyLinkedPart(GroupComponent groupComponent)
        {
            // 0 linked part are empty lt
            var result = false;
            if (double.IsNaN(groupComponent.Height) || double.IsNaN(groupComponent.Width))
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Fills topLpNames and quotedLpUpdateReqd in step. The name is added first and the finally
        /// adds its flag, so index i of one list always matches index i of the other, even when the
        /// lookup throws.
        /// </summary>
        private void CheckStatusOfLinkedParts(List<LinkedPartInformation> lpInfoList, List<String> topLpNames, List<bool> quotedLpUpdateReqd)
        {
            foreach (var lpInfo in lpInfoList)
            {

                topLpNames.Add(lpInfo.Name);
                bool needsUpdate = false;
                try
                {
                    // check if lp present in lp folder
                    var lpFullName = GetLpFullName(lpInfo.Name);
                    // get lp from cache
                    var orig = GetOriginalLpFromPath(lpFullName);
                    if (IsEmptyLinkedPart(orig) == false)
                    {
                        // Compares the source's information with the LinkedPartInformation read
                        // from the graphic file, not with a loaded component.
                        var origLInfo = orig.Information as LinkedPartInformation;
                        needsUpdate = CompareForUpdate(origLInfo, lpInfo);
                    }
                    else
                    {
                        var parentLpName = string.Empty;
                        Logger.Instance.Info(string.Format(Resources.LphBlankChildMsg, parentLpName,
                            Canvas.GetLeft(orig), Canvas.GetTop(orig), orig.Width, orig.Height));
                        needsUpdate = false;
                    }
                }
                // linked part file not present in lp folder
                catch (LinkedPartException e)
                {
                    // Missing or unreadable source files are only logged and counted as needing no
                    // update.
                    Logger.Instance.Info(e.Message, e);
                    needsUpdate = false;
                }
                finally
                {
                    quotedLpUpdateReqd.Add(needsUpdate);
                }
            }    
        }

        /// <summary>
        /// Subscribers are called synchronously; with none attached, the message only reaches the
        /// log written by the caller.
        /// </summary>
        private void RaiseMessageEvent(string errMsg)
        {
            if (OnQueryError != null)
                OnQueryError(this, new LinkedPartErrorEventArgs(errMsg));
        }
        #endregion Update Linkedpart
    }
}
