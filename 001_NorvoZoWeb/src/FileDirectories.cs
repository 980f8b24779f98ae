/*
 * Holds the directories for documents, images and the database; each starts at a default subfolder
 * of a fixed user-file root and can be changed per instance.
 */
using System.IO;

namespace NorvoZo.Web
{
    internal sealed class FileDirectories
    {
        public FileDirectories()
        {
            Document = DefaultRootDirectories.Document;
            Image = DefaultRootDirectories.Image;
            DataBase = DefaultRootDirectories.DataBase;
        }
        public const string InitialUserFilePath = @"C:\inetpub\wwwroot\userFiles";
        public string Document { get; set; }
        public string Image { get; set; }
        public string DataBase { get; set; }
        /// <summary>
        /// Each default is InitialUserFilePath combined with "documents", "db" or "images",
        /// computed once when this nested class is first used.
        /// </summary>
        public static class DefaultRootDirectories
        {
            public static readonly string Document = Path.Combine(InitialUserFilePath, "documents");
            public static readonly string DataBase = Path.Combine(InitialUserFilePath, "db");
            public static readonly string Image = Path.Combine(InitialUserFilePath, "images");
        }
    }
}
