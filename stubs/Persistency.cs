// Stand-ins for the file persistency of the host graphic builder. Graphic (.edf) and linked part
// (.lpt) files are taken to be plain XAML, with the main canvas as their root element.
namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.GrFileRevUpEngine.DataModel
{
    /// <summary>
    /// What the revision check of a file found when it was read.
    /// </summary>
    public class GrUpdateResult
    {
        public bool IsValidRevision { get; set; }

        public bool IsUpdateSuccessfull { get; set; }

        public bool IsContentChanged { get; set; }

        public string Description { get; set; }
    }
}

namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.Persistency.FileSystem
{
    using System.IO;
    using System.Windows.Markup;
    using System.Xml;

    /// <summary>
    /// Writes objects as XAML and reads them back.
    /// </summary>
    public static class XamlParser
    {
        public static string Save(object content)
        {
            return XamlWriter.Save(content);
        }

        public static object Load(XmlReader reader)
        {
            return XamlReader.Load(reader);
        }
    }

    public static class FileSystemHelper
    {
        /// <summary>
        /// The path of the XAML content of a file, which is the file itself.
        /// </summary>
        public static string GetXamlFilePath(string filePath)
        {
            return filePath;
        }
    }
}

namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.Persistency.FileLoader
{
    using System;
    using System.IO;

    public static class FileLoader
    {
        /// <summary>
        /// True for a graphic (.edf) file.
        /// </summary>
        public static bool IsFileSupported(string filePath)
        {
            return string.Equals(Path.GetExtension(filePath), ".edf", StringComparison.OrdinalIgnoreCase);
        }
    }
}

namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.Persistency.FileAccessor
{
    using System;
    using System.IO;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using Welbetor.IA.iPCS.Platform.View.Graphic.Common.GrFileRevUpEngine.DataModel;
    using Welbetor.IA.iPCS.Platform.View.Graphic.Common.Persistency.Exception;

    public enum FileAccessorType
    {
        FileAccessor
    }

    /// <summary>
    /// An opened file and its content.
    /// </summary>
    public interface IFileObject
    {
        Canvas MainCanvas { get; set; }

        GrUpdateResult FileUpdateResult { get; }

        string BackupFileName { get; }
    }

    /// <summary>
    /// Opens, reads, writes, copies and removes files.
    /// </summary>
    public interface IFileAccessor
    {
        IFileObject Open(string filePath, FileAccess access, FileShare share);

        IFileObject Open(string filePath, FileMode mode, FileAccess access, FileShare share);

        void Read(ref IFileObject fileObject);

        void Write(IFileObject fileObject, bool createBackup);

        void Copy(IFileObject fileObject, string destinationPath);

        void Remove(IFileObject fileObject);

        void Close(IFileObject fileObject);
    }

    public class FileAccessorCreatorFactory
    {
        public IFileAccessor GetFileAccessor(FileAccessorType type)
        {
            return new XamlFileAccessor();
        }

        private class XamlFileObject : IFileObject
        {
            public string FilePath { get; set; }

            public FileShare Share { get; set; }

            public Canvas MainCanvas { get; set; }

            public GrUpdateResult FileUpdateResult { get; set; }

            public string BackupFileName { get; set; }
        }

        /// <summary>
        /// Reads and writes files as XAML. A failure of the file system is a FileAccessorException.
        /// </summary>
        private class XamlFileAccessor : IFileAccessor
        {
            public IFileObject Open(string filePath, FileAccess access, FileShare share)
            {
                return this.Open(filePath, FileMode.Open, access, share);
            }

            public IFileObject Open(string filePath, FileMode mode, FileAccess access, FileShare share)
            {
                if (mode == FileMode.Open && !File.Exists(filePath))
                {
                    throw new FileAccessorException(filePath, new FileNotFoundException(null, filePath));
                }

                return new XamlFileObject { FilePath = filePath, Share = share };
            }

            public void Read(ref IFileObject fileObject)
            {
                XamlFileObject file = (XamlFileObject)fileObject;
                Access(file.FilePath, () =>
                {
                    using (FileStream stream = new FileStream(file.FilePath, FileMode.Open, FileAccess.Read, file.Share))
                    {
                        file.MainCanvas = XamlReader.Load(stream) as Canvas;
                    }
                });
                file.FileUpdateResult = new GrUpdateResult
                {
                    IsValidRevision = true,
                    IsUpdateSuccessfull = true,
                    IsContentChanged = false,
                    Description = string.Empty
                };
            }

            public void Write(IFileObject fileObject, bool createBackup)
            {
                XamlFileObject file = (XamlFileObject)fileObject;
                Access(file.FilePath, () =>
                {
                    if (createBackup && File.Exists(file.FilePath))
                    {
                        string backupPath = file.FilePath + ".bak";
                        File.Copy(file.FilePath, backupPath, true);
                        file.BackupFileName = backupPath;
                    }

                    File.WriteAllText(file.FilePath, XamlWriter.Save(file.MainCanvas));
                });
            }

            public void Copy(IFileObject fileObject, string destinationPath)
            {
                XamlFileObject file = (XamlFileObject)fileObject;
                Access(destinationPath, () => File.WriteAllText(destinationPath, XamlWriter.Save(file.MainCanvas)));
            }

            public void Remove(IFileObject fileObject)
            {
                XamlFileObject file = (XamlFileObject)fileObject;
                Access(file.FilePath, () => File.Delete(file.FilePath));
            }

            public void Close(IFileObject fileObject)
            {
            }

            private static void Access(string filePath, Action action)
            {
                try
                {
                    action();
                }
                catch (IOException ex)
                {
                    throw new FileAccessorException(filePath, ex);
                }
                catch (UnauthorizedAccessException ex)
                {
                    throw new FileAccessorException(filePath, ex);
                }
            }
        }
    }
}
