using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;

namespace GeosLbOidLib
    {
    /// <summary>
    /// Hands out standard OIDs over HTTP: every request is answered with a new OID, a decimal number one
    /// above the last one handed out. The last OID is kept in the file LastOid.txt of the database folder
    /// (its decimal text, nothing else) and written there before it is answered, so a restart never
    /// repeats one.
    /// </summary>
    public class LbStandardOidListener
        {
        const String cDatabaseFile = "LastOid.txt";

        HttpListener mListener;
        String mDatabaseFile;

        public LbStandardOidListener(String url, String location)
            {
            if (!Directory.Exists(location))
                {
                throw new DirectoryNotFoundException("The database folder '" + location + "' does not exist.");
                }
            mDatabaseFile = Path.Combine(location, cDatabaseFile);
            mListener = new HttpListener();
            // a listener prefix must end with '/'
            mListener.Prefixes.Add(url.EndsWith("/") ? url : url + "/");
            }

        /// <summary>
        /// Listens on the URL and answers each request with a new OID; blocks while it serves.
        /// </summary>
        public void RunIt()
            {
            mListener.Start();
            Console.WriteLine("Listening on " + String.Join(" ", mListener.Prefixes) + " (database: " + mDatabaseFile + ")");
            while (mListener.IsListening)
                {
                HttpListenerContext context = mListener.GetContext();
                Byte[] answer = Encoding.UTF8.GetBytes(NextOid().ToString(CultureInfo.InvariantCulture));
                context.Response.ContentType = "text/plain; charset=utf-8";
                context.Response.ContentLength64 = answer.Length;
                context.Response.OutputStream.Write(answer, 0, answer.Length);
                context.Response.Close();
                }
            }

        Int64 NextOid()
            {
            Int64 oid = 1;
            if (File.Exists(mDatabaseFile))
                {
                oid = Int64.Parse(File.ReadAllText(mDatabaseFile).Trim(), CultureInfo.InvariantCulture) + 1;
                }
            File.WriteAllText(mDatabaseFile, oid.ToString(CultureInfo.InvariantCulture));
            return oid;
            }
        }
    }
