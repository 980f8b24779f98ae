/*
 * Supplies the folders for user documents, database files and images. Three fixed defaults sit
 * under one root, and each instance holds settable copies that start at those defaults.
 */
using System.Web;
using System.Data.SqlClient;

namespace Internal
{
    internal sealed class WebRootPaths
    {
        public const string UserFilesRoot = @"C:\inetpub\wwwroot\userFiles";
        public static class DefaultRootDirectories
        {
            /// <summary>
            /// These are combined once, when the nested class is first used, as the subfolders
            /// documents, db and images of UserFilesRoot.
            /// </summary>
            public static readonly string Document = System.IO.Path.Combine(WebRootPaths.UserFilesRoot, "documents");
            public static readonly string DataBase = System.IO.Path.Combine(WebRootPaths.UserFilesRoot, "db");
            public static readonly string Image = System.IO.Path.Combine(WebRootPaths.UserFilesRoot, "images");            
        }
        private string documentRoot;
        public string DocumentRoot
        {
            get { return documentRoot; }
            set { documentRoot = value; }
        }
        private string imageRoot;
        public string ImageRoot
        {
            get { return imageRoot; }
            set { imageRoot = value; }
        }
        private string dataBaseRoot;
        public string DataBaseRoot
        {
            get { return this.dataBaseRoot; }
            set { this.dataBaseRoot = value; }
        }
        /// <summary>
        /// Each new instance starts at the defaults, and callers can then point any root elsewhere
        /// through the setters.
        /// </summary>
        public WebRootPaths()
        {
            this.DocumentRoot = WebRootPaths.DefaultRootDirectories.Document;
            this.ImageRoot = WebRootPaths.DefaultRootDirectories.Image;
            this.DataBaseRoot = WebRootPaths.DefaultRootDirectories.DataBase;
        }
    }
}
