/*
 * Loads the native TX15 and TX15_TLS libraries with LoadLibraryA and checks their versions before
 * other P/Invoke calls rely on them. A static reference count makes the first live instance load
 * both libraries and the last one disposed free both handles, which are kept in static fields.
 * LoadDLL tries the application base directory first. It then falls back according to the design
 * flag inherited from LibraryHelper: in design mode it tries a registry install path or the folder
 * of the assembly itself, and otherwise the relative search path or a module already in the
 * process. Failures surface as DllNotFoundException carrying a localized message.
 */
using System;
using System.IO;
using System.Runtime;
using System.Reflection ;
using System.Resources;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32;

namespace NorvoZo
{
    internal class DllHelper : LibraryHelper
    {
        #region "constants"

        /// <summary>
        /// File names passed to LoadDLL. The DllImport attributes below name the same modules, so
        /// once these are loaded the P/Invoke calls bind to the modules already in the process.
        /// </summary>
        private const string TX_MODULE = "TX15.DLL";
        private const string TXTOOLS_MODULE = "TX15_TLS.DLL";
        /// <summary>
        /// TX_VERS_REQUIRED is compared with TXGetVersion and TT_VERS_REQUIRED with
        /// TXToolsGetVersion in CheckVersions; a lower reported version throws.
        /// </summary>
        internal const int  TX_VERS_REQUIRED	= 1500;	/* required version (not recommended by dialog box) */
        internal const int  TX_VERS_RECOMMENDED = 1500;	/* recommended version */
        internal const int  TT_VERS_REQUIRED	= 400;	/* required version (not recommended by dialog box) */
        internal const int   TT_VERS_RECOMMENDED = 400;	/* recommended version */

        #endregion
        #region "static class fields"

        /// <summary>
        /// Shared state: the first instance fills the handles and the last Dispose frees them.
        /// </summary>
        private static int m_nRefCount = 0;
        private static IntPtr m_hTXHandle = IntPtr.Zero;
        private static IntPtr m_hToolsHandle = IntPtr.Zero;
        /// <summary>
        /// Per instance, so each object gives back its share of the count at most once.
        /// </summary>
        private bool m_disposed;
        #endregion

        #region "dll import definitions"

        /// <summary>
        /// P/Invoke binds on the first call, so these entry points work only after LoadDLL has
        /// placed the modules in the process.
        /// </summary>
        [DllImport("tx15.dll")]
        private static extern int TXGetErrorCode();
        /// <summary>
        /// ANSI variant, so the path is marshalled as a single-byte string.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("kernel32.dll", CharSet=CharSet.Ansi)]
        private static extern IntPtr LoadLibraryA(
            [MarshalAs(UnmanagedType.LPStr)] string szDLLPath);
        /// <summary>
        /// Used to test whether a module of that name is already loaded, without taking a reference
        /// on it.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("kernel32.dll", CharSet=CharSet.Ansi)]
        private static extern IntPtr GetModuleHandleA(
            [MarshalAs(UnmanagedType.LPStr)] string szModule);
        [System.Runtime.InteropServices.DllImport("kernel32.dll")]
        private static extern bool FreeLibrary(IntPtr hLibrary);
        [DllImport("tx15.dll")]
        private static extern int TXGetVersion();
        [DllImport("tx15_tls.dll")]
        private static extern UInt16 TXToolsGetVersion();

        #endregion

        #region "constructor, destructor"

        internal DllHelper()
        {

            // Atomic read of the count; zero means the libraries still need loading.
            if(Interlocked.CompareExchange(ref m_nRefCount, 0, 0) == 0) 
            {

                try
                {
                    // The second argument is the resource key of the message used if the file
                    // cannot be loaded.
                    m_hTXHandle = LoadDLL( TX_MODULE, "ERR_NOTX" );
                    m_hToolsHandle = LoadDLL( TXTOOLS_MODULE, "ERR_NOTOOLS" );
                    // Runs after both loads because it calls into both libraries. Its version
                    // failures are also DllNotFoundException, so the catch below covers them.
                    CheckVersions();
                }
                catch (DllNotFoundException e)
                {
                    // Dispose sees a zero count here and only marks this instance disposed before
                    // the exception is rethrown.
                    Dispose(false);
                    throw e;
                }
            }

            // One increment per successful construction, paired with the decrement in Dispose.
            Interlocked.Increment(ref m_nRefCount);
        }

        #endregion

        #region "overrided methods"

        /// <summary>
        /// Both dispose paths act the same way: one decrement per instance, and when the count
        /// reaches zero the TX handle is freed, then the tools handle.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if( this.m_disposed == false ) 
            {

                if(m_nRefCount > 0) 
                {

                    if(Interlocked.Decrement(ref m_nRefCount) == 0) 
                    {
                        this.FreeDLL(m_hTXHandle);
                        this.FreeDLL(m_hToolsHandle);
                    }
                }
            }

            // Marks the instance even when no decrement happened, so repeated calls do nothing.
            this.m_disposed = true;
        }

        /// <summary>
        /// Direct P/Invoke into tx15.dll; it relies on the constructor having loaded the library.
        /// </summary>
        internal override int GetErrorCode()
        {

            return TXGetErrorCode();
        }

        internal override int GetVersion()
        {

            return TXGetVersion();
        }

        #endregion

        #region "private helper methods/functions"

        /// <summary>
        /// The base directory comes first. If that fails in design mode, a GAC-loaded assembly uses
        /// the default value of the install registry key as its directory, and any other assembly
        /// uses the folder of its CodeBase. At run time the relative search path is tried, then a
        /// module of that name already in the process. Any path that ends with a zero handle throws
        /// DllNotFoundException with the message stored under strErrMess.
        /// </summary>
        private IntPtr LoadDLL( string strDLL, string strErrMess )

        {
            string	strPath = AppDomain.CurrentDomain.BaseDirectory;
            string	strFullPath = Path.Combine(strPath, strDLL);
            // A full path makes LoadLibraryA load this exact file instead of searching for it.
            IntPtr hDLL = LoadLibraryA(strFullPath);

            if (hDLL == System.IntPtr.Zero) 	// DLL not found
            {
                if( this.m_bIsDesign )
                {
                    Assembly	thisAssembly = Assembly.GetAssembly(this.GetType());

                    // A GAC assembly does not sit in the application folder, so the install
                    // directory is read from the registry instead.
                    if (thisAssembly.GlobalAssemblyCache)
                    {
                        RegistryKey	registryKey = Registry.LocalMachine.OpenSubKey(
                            DllHelper.TX_REG_INST_KEY);

                        if (registryKey == null)
                        {
                            ResourceManager	rm = new ResourceManager(typeof(ObteZo));
                            throw new DllNotFoundException(rm.GetString(strErrMess) );
                        }

                        // GetValue(null) reads the default value of the key.
                        string	strRegPath = (string)registryKey.GetValue(null);

                        if (strRegPath == null)
                        {
                            ResourceManager	rm = new ResourceManager(typeof(ObteZo));
                            throw new DllNotFoundException(rm.GetString(strErrMess) );
                        }

                        strFullPath = Path.Combine(strRegPath, strDLL);
                        hDLL = LoadLibraryA(strFullPath);
                    }
                    else 
                    {
                        string	strPathRoot;
                        string	strPathDir;
                        // CodeBase is a URI. Only file URIs are converted; any other kind leaves
                        // hDLL zero and leads to the exception below.
                        string	strCodePath = thisAssembly.CodeBase;
                        Uri		UriCodePath = new Uri(strCodePath);

                        if (UriCodePath.IsFile)
                        {
                            strPathRoot = Path.GetPathRoot(UriCodePath.LocalPath);
                            strPathDir = Path.GetDirectoryName(UriCodePath.LocalPath);
                            // GetDirectoryName already includes the root, and Path.Combine with a
                            // rooted second part returns that part, so this yields the same
                            // directory.
                            strCodePath = Path.Combine(strPathRoot, strPathDir);
                            strFullPath = Path.Combine(strCodePath, strDLL);
                            hDLL = LoadLibraryA(strFullPath);
                        }
                    }
                }
                else
                {
                    if( AppDomain.CurrentDomain.RelativeSearchPath != null )
                    {

                        // The relative search path is relative to the base directory, so the two
                        // are combined.
                        strPath = Path.Combine( strPath, AppDomain.CurrentDomain.RelativeSearchPath );
                        strFullPath = Path.Combine(strPath, strDLL);
                        hDLL = LoadLibraryA(strFullPath);
                    }

                    if( hDLL == System.IntPtr.Zero )
                    {
                        // A nonzero result means a module of that name is already loaded.
                        // LoadLibraryA by bare name then returns that module with its reference
                        // count raised, which gives a handle FreeDLL can release.
                        hDLL = GetModuleHandleA(strDLL);

                        if( hDLL != System.IntPtr.Zero )
                        {
                            hDLL = LoadLibraryA(strDLL);
                        }
                    }
                }
            }

            // Single exit check for every branch: a DLL that was never found raises the localized
            // error named by strErrMess.
            if( hDLL == System.IntPtr.Zero ) 
            {

                ResourceManager	rm = new ResourceManager(typeof(ObteZo));
                DllNotFoundException	e = new DllNotFoundException(rm.GetString(strErrMess));
                throw e;
            }

            return hDLL;
        }


        /// <summary>
        /// Skips zero handles so that Dispose works even when a load never happened.
        /// </summary>
        private void FreeDLL(IntPtr hLibrary)
        {
            if(hLibrary != System.IntPtr.Zero) 
                FreeLibrary( hLibrary );
        }

        /// <summary>
        /// Reads each library's version through P/Invoke and throws DllNotFoundException with
        /// ERR_TXVERSION or ERR_TOOLSVERSION when it is below the required minimum. For example, a
        /// kernel reporting 1499 fails and 1500 passes. Whenever the method returns, the result is
        /// true.
        /// </summary>
        private bool CheckVersions( )
        {
            bool bRes = false;

            // check tx15.dll version
            int nVersion = TXGetVersion();

            if (nVersion < TX_VERS_REQUIRED)
            {
                ResourceManager	rm = new ResourceManager(typeof(ObteZo));
                DllNotFoundException	e = new DllNotFoundException(rm.GetString("ERR_TXVERSION"));
                throw e;
            }

            // Widened from UInt16 before it is compared with the int minimum.
            nVersion = (int)TXToolsGetVersion();

            if (nVersion < TT_VERS_REQUIRED)
            {
                ResourceManager	rm = new ResourceManager(typeof(ObteZo));
                DllNotFoundException	e = new DllNotFoundException(rm.GetString("ERR_TOOLSVERSION"));
                throw e;
            }

            bRes = true;

            return bRes;
        }
        #endregion
    }
}
