/*
 * Base class for the two library loaders, holding the disposable pattern and defaults that return
 * null or 0 when a subclass does not override them. The constructor sets the design flag according
 * to whether a registry key under HKEY_CLASSES_ROOT can be opened; that flag steers the fallback
 * searches in the derived classes and in GetKernelPath. Dispose() calls the virtual Dispose(true)
 * and suppresses finalization; otherwise the finalizer calls Dispose(false). LoadFilter loads an
 * assembly by name and version with the invariant culture.
 */
using System;
using System.IO;
using System.Runtime;
using System.Reflection ;
using System.Resources;
using Microsoft.Win32;
using System.Globalization;

namespace NorvoZo
{
    internal class LibraryHelper : IDisposable
    {
        /// <summary>
        /// Relative to HKEY_CLASSES_ROOT; the constructor checks only that this key can be opened,
        /// not its contents.
        /// </summary>
        protected const string TX_LIC_GUID_DNET = "Licenses\\363d8b39-68c8-11db-be1e-0013d350667c";
        /// <summary>
        /// Under HKEY_LOCAL_MACHINE; its default value is read as the installation directory when a
        /// GAC-loaded assembly needs a fallback path.
        /// </summary>
        protected const string TX_REG_INST_KEY = "Software\\Microsoft\\.NETFramework\\AssemblyFolders\\TX ObteZo 15.0.NET";

        /// <summary>
        /// Starts true and is cleared by the constructor, so derived constructors, which run after
        /// this one, see the final value.
        /// </summary>
        protected bool m_bIsDesign = true;

        #region "constructor, destructor"

        internal LibraryHelper()
        {
            Microsoft.Win32.RegistryKey hkClassesRoot = Microsoft.Win32.Registry.ClassesRoot;

            if (hkClassesRoot.OpenSubKey(TX_LIC_GUID_DNET) == null)
                this.m_bIsDesign = false;
        }

        /// <summary>
        /// Runs only if Dispose() was not called, because Dispose() suppresses finalization.
        /// </summary>
        ~LibraryHelper()
        {
            this.Dispose(false);
        }

        #endregion 

        #region "methods"

        public void Dispose()
        {
            this.Dispose(true);
            // Called after Dispose(true), so a Dispose(true) that throws leaves the finalizer
            // registered.
            System.GC.SuppressFinalize(this);
        }

        internal virtual string GetAlternativeSearchPath()
        {

            return null;
        }

        internal virtual int GetErrorCode()
        {

            return 0;
        }

        internal virtual int GetVersion()
        {

            return 0;
        }

        /// <summary>
        /// Does nothing here; subclasses put their release logic in overrides.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {

        }

        /// <summary>
        /// Throws if strVersion is not a valid version string or if no matching assembly can be
        /// loaded.
        /// </summary>
        internal Assembly LoadFilter(string strName, string strVersion)
        {

            AssemblyName aName = new AssemblyName();
            aName.Name = strName;
            aName.Version = new System.Version(strVersion);
            aName.CultureInfo = new CultureInfo("");
            byte[]	b = {0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00};

            aName.SetPublicKeyToken(b);

            return Assembly.Load(aName);
        }

        /// <summary>
        /// Returns the first directory that contains strKernelDLL, or null if none does. The base
        /// directory is checked first; in design mode the registry install path follows, but only
        /// for a GAC-loaded assembly, and outside design mode the relative search path follows. A
        /// non-GAC assembly in design mode gets null when the base directory lacks the file.
        /// </summary>
        private string GetKernelPath(string strKernelDLL)
        {
            string strKernelPath = null;
            string strBase = AppDomain.CurrentDomain.BaseDirectory;

            if(File.Exists(Path.Combine(strBase, strKernelDLL)))
            {
                strKernelPath = strBase;
            }
            else if(this.m_bIsDesign)
            {
                Assembly a = Assembly.GetAssembly(this.GetType());

                if(a.GlobalAssemblyCache)
                {
                    RegistryKey subKey = Registry.LocalMachine.OpenSubKey(TX_REG_INST_KEY);
                    if (subKey != null ) {
                        string  strDefaultPath = (string)subKey.GetValue(null);
                        if (strDefaultPath != null && File.Exists(Path.Combine(strDefaultPath, strKernelDLL))) {
                            strKernelPath = strDefaultPath;
                        }
                    }
                }
            }
            else
            {
                if(AppDomain.CurrentDomain.RelativeSearchPath != null)
                {
                    string strPath = Path.Combine(strBase, AppDomain.CurrentDomain.RelativeSearchPath);

                    if(File.Exists(Path.Combine(strPath, strKernelDLL)))
                    {
                        strKernelPath = strPath;
                    }
                }
            }

            return strKernelPath;
        }
        #endregion;
    }
}
