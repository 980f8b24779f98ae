/*
 * Serves the browser's file dialog on the server side. It lists files and folders under a root
 * directory for each file type, moves between folders, reads a chosen file into the outgoing
 * command, and writes saved documents to disk. The shared OpenFileDialogState holds the current
 * file type and directory: PrepareGetFileListResponse seeds it from the root for the type, OpenDir
 * moves it and queues a new listing, and OpenFile reads relative to it. Paths built from
 * client-supplied names are checked by IsDescendantOfRootDir, which compares upper-cased full
 * paths against the root that GetRootDir picks. Extension helpers map file names to stream or
 * database type numbers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;

using NorvoZo.Web.Json;
using NorvoZo.Web.Server;

using NorvoZo.Web.Server.Process;
using NorvoZo.Web.Server.Process.Shared;

namespace NorvoZo.Web
{
    partial class WebSocketHandler
    {
        /// <summary>
        /// Default folders per file type, each a subfolder of InitialUserFilePath. Being static
        /// readonly, they are computed once, when the class is first used.
        /// </summary>
        internal static class DefaultRootDirectories
        {
            public static readonly string Document = Path.Combine(WebSocketHandler.InitialUserFilePath, "documents");
            public static readonly string DataBase = Path.Combine(WebSocketHandler.InitialUserFilePath, "db");
            public static readonly string Image = Path.Combine(WebSocketHandler.InitialUserFilePath, "images");
        }

        // State of the file browser: the current file type and directory
        private class OpenFileDialogState
        {
            /// <summary>
            /// A new dialog starts on the Document type with a null directory, so the first listing
            /// falls back to the document root.
            /// </summary>
            public OpenFileDialogState()
            {
                FileType = FileType.Document;
            }

            public DirectoryInfo Directory { get; set; }

            public FileType FileType { get; set; }

            /// <summary>
            /// Returns to the state of a new instance: the Document type and no directory, so the
            /// next listing starts at the root again.
            /// </summary>
            public void Reset()
            {
                FileType = FileType.Document;
                Directory = null;
            }
        }

        #region Non-public methods (directory navigation)
        /// <summary>
        /// Returns an IEnumerable of file names in the current directory that match the current FileType.
        /// </summary>
        byte[] PrepareGetFileListResponse(FileType fileType)
        {
            string path = "";
            // Switching to another file type drops the current directory, because it lies under a
            // different root. For example, browsing a documents subfolder and then asking for
            // Image listings restarts at the image root.
            if (m_ofdState.FileType != fileType)
                m_ofdState.Directory = null;
            m_ofdState.FileType = fileType;

            if (m_ofdState.Directory == null)
            {
                // Only a null directory is replaced by the root for the type. A type outside the
                // three cases leaves path empty.
                switch (fileType)
                {
                    case FileType.Document:
                        path = m_fileDirs.Document;
                        break;
                    case FileType.Image:
                        path = m_fileDirs.Image;
                        break;
                    case FileType.DataBase:
                        path = m_fileDirs.DataBase;
                        break;
                }
            }

            // Empty arrays are the fallback, so a missing directory still yields a JSON reply with
            // no entries.
            string[] fileNames = new string[] { };
            string[] directoryNames = new string[] { };

            try
            {
                // The directory is stored before listing, so later OpenDir and OpenFile calls work
                // relative to it even when the listing throws DirectoryNotFoundException.
                m_ofdState.Directory = m_ofdState.Directory ?? new DirectoryInfo(path);
                fileNames = GetFileNames(m_ofdState.Directory);
                directoryNames = GetDirectoryNames(m_ofdState.Directory);
            }
            catch (DirectoryNotFoundException) { }

            // The reply object has FileNames and DirNames arrays. It is wrapped in a GetFileList
            // DataContainer and returned as UTF-8 bytes, which SendDataToBrowser writes to the
            // socket.
            var response = new { FileNames = fileNames, DirNames = directoryNames };
            string json = JsonConvert.Serialize(response);
            DataContainer fileListMessage = new DataContainer(ServerCommand.GetFileList, Encoding.UTF8.GetBytes(json));
            return fileListMessage.SerializeToUTF8();
        }

        /// <summary>
        /// Ignored until a listing has set a current directory. The UTF-8 payload is one folder
        /// name, or ".." for the parent.
        /// </summary>
        void OpenDir(DataContainer command)
        {
            if (m_ofdState.Directory == null)
                return;

            string strDirName = Encoding.UTF8.GetString(command.Data);

            OpenDir(strDirName);
        }

        /// <summary>
        /// Moves the current directory one step and then queues a listing for the same type. ".."
        /// at the root does nothing. Any other name is joined to the current path and must still
        /// resolve under the root, so a name such as "../.." or an absolute path (Path.Combine
        /// keeps an absolute second part) is refused with a console error. Any exception leaves the
        /// directory unchanged and sends no listing.
        /// </summary>
        void OpenDir(string strDirName)
        {
            if (strDirName == ".." && IsRootDir(m_ofdState.Directory.FullName))
                return;

            try
            {
                if (strDirName == "..")
                {
                    // The parent of the current directory; reaching here means the current
                    // directory is not the root, as checked above.
                    m_ofdState.Directory = m_ofdState.Directory.Parent;
                }
                else
                {
                    string strNewDir = Path.Combine(m_ofdState.Directory.FullName, strDirName);

                    // Check if potential subdir one levels up would remain in the root dir
                    if (!IsDescendantOfRootDir(strNewDir))
                    {
                        SendConsoleLogMessage("Requested directory is not inside the specified root directory.", ConsoleLogType.Error);
                        return;
                    }

                    m_ofdState.Directory = new DirectoryInfo(strNewDir);
                }

                // Queued on m_serverCommands, so it passes through SendDataToBrowser, whose
                // GetFileList case builds a fresh listing for the type in Param1.
                m_serverCommands.Add(new DataContainer(ServerCommand.GetFileList, (int)m_ofdState.FileType));
            }
            catch
            { }
        }

        // Open a file and distinct between encoded files and binary/ not encoded files
        // NOTE: mis-named (not only open!)
        bool OpenFile(DataContainer command)
        {
            // A nonzero Param3 marks a command that already carries its data (SendOpenFileCommand
            // sets it to 1). Returning true without reading a file lets ProcessBrowserCommand
            // forward it unchanged.
            if (command.Param3 != 0)
                return true;

            string fileName = Encoding.UTF8.GetString(command.Data);

            try
            {
                // Only the last path segment of the client's name is kept, so the file is read
                // from the dialog's directory. For example, "sub/a.rtf" becomes "a.rtf".
                fileName = Path.GetFileName(fileName);

                // Param1 carries the file type and Param2 a sub-type. The inner OpenFile may
                // replace the sub-type through its ref argument.
                FileType fileType = (FileType)command.Param1;
                int subFileType = command.Param2;
                byte[] data;

                if (OpenFile(fileName, fileType, ref subFileType, out data, command.CommandID))
                {
                    // Types not above Image in the enum are sent to the client as base64 text;
                    // other types keep their raw bytes.
                    if (fileType <= FileType.Image)
                    {
                        // base64 encode files for client, so they are easier to 'move'
                        string dataB64 = Convert.ToBase64String(data);
                        data = Encoding.UTF8.GetBytes(dataB64);
                    }

                    // The command is rewritten in place with the resolved sub-type and the file
                    // contents before the caller forwards it.
                    command.Param2 = subFileType;
                    command.Data = data;
                }
                else
                {
                    // Returning false stops forwarding; the inner OpenFile has already reported
                    // the reason.
                    return false;
                }
            }
            catch (Exception exc)
            {
                // Any exception, such as one from an invalid file name, is shown in a message box
                // titled m_ofdTitle, and the command is dropped.
                ShowClientMessageBox(m_ofdTitle, exc.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Resolves the folder (the current dialog directory, or the type's root when none is set)
        /// and picks the sub-type. Documents always take it from the extension; databases do so
        /// only when the caller passed none. It then checks that the folder lies under the type's
        /// root and reads the whole file. For example, "data.XML" as DataBase with sub-type 0 gets
        /// DataBaseType.XML.
        /// </summary>
        bool OpenFile(string fileName, FileType fileType, ref int subFileType, out byte[] data, ServerCommand commandID)
        {
            string dirPath = "";
            string fileExt = Path.GetExtension(fileName).ToLower();
            data = new byte[0];

            switch (fileType)
            {
                case FileType.Document:
                    // An unknown extension gives 0, which becomes the document stream type below.
                    subFileType = FileExtToStreamType(fileExt);
                    dirPath = m_ofdState.Directory != null ? m_ofdState.Directory.FullName :  m_fileDirs.Document;
                    break;
                case FileType.Image:
                    dirPath = m_ofdState.Directory != null ? m_ofdState.Directory.FullName : m_fileDirs.Image;
                    break;
                case FileType.DataBase:
                    subFileType = subFileType > 0 ? subFileType : FileExtToDBType(fileExt);
                    dirPath = m_ofdState.Directory != null ? m_ofdState.Directory.FullName : m_fileDirs.DataBase;
                    break;
            }

            // The containing folder is compared against the root for the requested type, not the
            // dialog's type. A current directory left over from another type therefore cannot be
            // used to read across roots.
            string filePath = Path.Combine(dirPath, fileName);

            // check if the potential directory is inside the configured base dir
            if (!IsDescendantOfRootDir(Path.GetDirectoryName(filePath), fileType))
            {
                SendConsoleLogMessage("Requested file path is not inside the specified root directory.", ConsoleLogType.Error);
                return false;
            }

            try
            {
                data = File.ReadAllBytes(filePath);

                // Only a document opened through the OpenFile command becomes the current
                // document. Its path is stored, which also queues EnableSaveMenuItem, and its
                // stream type is kept. Insert and Append only read the data.
                if (fileType == FileType.Document && commandID == ServerCommand.OpenFile)
                {
                    DocumentFileName = filePath;
                    m_documentStreamType = (StreamType)subFileType;
                }

                return true;
            }
            catch
            {
                // A read failure is shown to the user and yields false with empty data.
                ShowClientMessageBox(m_ofdTitle, $"Could not open file '{fileName}'.");
            }

            return false;
        }

        // save data into fileName, distinct between binary and text formats
        void SaveDocumentDataAs(byte[] docData, StreamType streamType, string fileName)
        {
            // Always saves relative to the document root, not the dialog's current directory. A
            // name containing folders or ".." passes only while the resulting folder stays under
            // that root.
            string filePath = Path.Combine(m_fileDirs.Document, fileName);

            // check if the potential directory is inside the configured base dir
            if (!IsDescendantOfRootDir(Path.GetDirectoryName(filePath), FileType.Document))
            {
                SendConsoleLogMessage("File path is not inside the specified root directory.", ConsoleLogType.Error);
                return;
            }

            // Stream types above PlainTextUnicode, plus InternalFormat, are written as raw bytes;
            // the remaining text formats go through SaveStringDocumentDataAs.
            if (streamType > StreamType.PlainTextUnicode || streamType == StreamType.InternalFormat)
            {
                SaveBinaryDocumentDataAs(docData, filePath);
            }
            else
            {
                SaveStringDocumentDataAs(docData, streamType, filePath);
            }

            // Set once the write returns, which enables the client's save menu item for the new
            // path.
            DocumentFileName = filePath;
        }

        static void SaveBinaryDocumentDataAs(byte[] docData, string path)
        {
            // FileMode.Create truncates an existing file, so a shorter document leaves none of the
            // old bytes behind.
            using (var bw = new BinaryWriter(File.Open(path, FileMode.Create)))
                bw.Write(docData);
        }

        static void SaveStringDocumentDataAs(byte[] docData, StreamType streamType, string path)
        {
            using (var bw = new BinaryWriter(File.Open(path, FileMode.Create)))
            {
                // Text formats other than RTF get the UTF-8 byte order mark prepended; RTF bytes
                // are written unchanged.
                if (streamType != StreamType.RichTextFormat)
                    docData = Encoding.UTF8.GetPreamble().Concat(docData).ToArray();

                bw.Write(docData);
            }
        }
        #endregion

        #region Non-public methods (directory navigation, helpers)
        // Get the file names in the current directory
        static string[] GetFileNames(DirectoryInfo dirInf) =>
            dirInf.GetFiles("*.*", SearchOption.TopDirectoryOnly).Select(fi => fi.Name).ToArray();

        // Get the accessible, non-hidden directory names in the current directory
        string[] GetDirectoryNames(DirectoryInfo dirInf)
        {
            // ".." is offered only when the folder is not the root and its parent can be read, so
            // the root never offers a way up.
            List<string> dirNames = new List<string>();

            // Add ".." when the current input directory is not the base dir and the parent dir is accessible
            if (!IsRootDir(dirInf.FullName) && IsAccessible(dirInf.Parent))
                dirNames.Add("..");

            // skip inaccessible and hidden dirs
            var dirEnum = dirInf.GetDirectories().Where(di => IsAccessible(di) && (di.Attributes & FileAttributes.Hidden) == 0);
            // Subfolders whose files cannot be listed, and hidden ones, are left out.
            dirNames.AddRange(dirEnum.Select(di => di.Name));

            return dirNames.ToArray();
        }

        /// <summary>
        /// Tests readability by listing the folder's files. A null folder (such as the parent of a
        /// drive root) or an access or security error gives false. Other exceptions, such as a
        /// missing folder, reach the caller.
        /// </summary>
        static bool IsAccessible(DirectoryInfo dirInf)
        {
            if (dirInf == null)
                return false;

            try
            {
                // try to read the directory
                dirInf.GetFiles("*.*", SearchOption.TopDirectoryOnly);
                return true;
            }
            catch (UnauthorizedAccessException) { }
            catch (System.Security.SecurityException) { }

            return false;
        }

        // Check if the current directory is the given dir
        bool IsRootDir(string strDir) => NormalizePath(GetRootDir()) == NormalizePath(strDir);

        /// <summary>
        /// True when the path equals the root or lies below it. The separator appended to the root
        /// stops a sibling that shares the prefix: with root ...\DOCS, ...\DOCS\A passes but
        /// ...\DOCS2 does not. Without a fileType, the dialog's current type selects the root. An
        /// empty path gives false.
        /// </summary>
        bool IsDescendantOfRootDir(string strPath, FileType? fileType = null)
        {
            if (string.IsNullOrEmpty(strPath))
                return false;

            string strRootDir = NormalizePath(GetRootDir(fileType));
            strPath = NormalizePath(strPath);

            return strPath == strRootDir || strPath.StartsWith(strRootDir + Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// Falls back to the dialog's current type when none is given; a type outside the three
        /// cases yields an empty string.
        /// </summary>
        string GetRootDir(FileType? fileType = null)
        {
            string strRootDir = "";

            switch (fileType ?? m_ofdState.FileType)
            {
                case FileType.DataBase:
                    strRootDir = m_fileDirs.DataBase;
                    break;
                case FileType.Document:
                    strRootDir = m_fileDirs.Document;
                    break;
                case FileType.Image:
                    strRootDir = m_fileDirs.Image;
                    break;
            }

            return strRootDir;
        }

        // Convert the path into an absolute path, to solve "." and ".." directories and make
        // it case insensitive
        static string NormalizePath(string path) =>
            Path.GetFullPath(path).ToUpperInvariant().TrimEnd(Path.DirectorySeparatorChar);

        // Map a file extension to the matching StreamType value
        static int FileExtToStreamType(string fileExt)
        {
            // Lower-cases again, so callers need not. ".htm" and ".html" share the HTML type, and
            // any unlisted extension gives 0.
            switch (fileExt.ToLower())
            {
                case ".html":
                case ".htm":
                    return (int)StreamType.HTMLFormat;
                case ".rtf":
                    return (int)StreamType.RichTextFormat;
                case ".txt":
                    return (int)StreamType.PlainTextUnicode;
                case ".doc":
                    return (int)StreamType.MSWord;
                case ".pdf":
                    return (int)StreamType.AdobePDF;
                case ".docx":
                    return (int)StreamType.WordprocessingML;
                case ".xlsx":
                    return (int)StreamType.SpreadsheetML;
                case ".tx":
                    return (int)StreamType.InternalFormat;
                default:
                    return 0;
            }
        }

        // Map a file extension to the matching database type value
        static int FileExtToDBType(string fileExt)
        {
            // Only .json and .xml are recognized; any other extension gives 0.
            switch (fileExt.ToLower())
            {
                case ".json":
                    return (int)DataBaseType.JSON;
                case ".xml":
                    return (int)DataBaseType.XML;
                default:
                    return 0;
            }
        }

        #endregion
    }
}
