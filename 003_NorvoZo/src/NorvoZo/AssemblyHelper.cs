/*
 * Loads two managed assemblies, txkernel and txtools, by strong name and drives them through
 * reflection. The first live instance in the process loads both, resolves one type from each and
 * invokes their static Initialize methods; later instances only raise a shared reference count.
 * The loaded types sit in static fields, so every instance forwards GetErrorCode, GetVersion and
 * VerifyLicenseKey to the same static methods on the kernel type. Dispose lowers the count once
 * per instance and calls each type's static Terminate when the count reaches zero.
 * GetAlternativeSearchPath looks for the RTF filter file next to the application or in its
 * relative search path.
 */
using System;
using System.IO;
using System.Runtime;
using System.Reflection ;
using System.Resources;
using Microsoft.Win32;
using System.Globalization;
using System.Threading;

namespace NorvoZo
{
    internal class AssemblyHelper : LibraryHelper
    {
        #region "constants"

		/// <summary>
		/// File name probed by GetAlternativeSearchPath; whether it exists decides which directory
		/// is returned.
		/// </summary>
		private const string strTX_FILTER = "TX15_RTF.DLL";
        /// <summary>
        /// Version strings parsed by System.Version for the txkernel name (this one) and the
        /// txtools name (next one); a string that does not parse makes the constructor throw.
        /// </summary>
        private const string strTXVersion = "15.0.1500.500";
        private const string strTXToolsVersion = "15.0.400.500";

        #endregion

        #region " methodnames"

        /// <summary>
        /// Names of the parameterless static methods invoked by reflection on each loaded type at
        /// startup and at shutdown.
        /// </summary>
        private const string Initialize = "Initialize";
        private const string Terminate = "Terminate";

        #endregion

        #region "static class fields"

        /// <summary>
        /// Shared across all instances: it counts live helpers so that loading and Initialize run
        /// for the first one and Terminate for the last.
        /// </summary>
        private static int m_nRefCount = 0;
        /// <summary>
        /// Per instance, so each object lowers the shared count at most once.
        /// </summary>
        private bool m_disposed = false;

        /// <summary>
        /// Static so that later instances reuse the assemblies and types resolved by the first one.
        /// </summary>
        private static Assembly aTXKernel;
        private static Assembly aTXTools;

        private static Type tTXKernel;
        private static Type tTXTools;

        #endregion

        #region "constructor, destructor"

        internal AssemblyHelper()
        {

            // CompareExchange with equal values acts as an atomic read of the count; zero means no
            // helper is live, so the assemblies still have to be loaded.
            if(Interlocked.CompareExchange(ref m_nRefCount, 0, 0) == 0) 
            {

                try
                {
                    // load txkernel assembly
                    AssemblyName aName = new AssemblyName();
                    aName.Name = "txkernel";
                    aName.Version = new System.Version(strTXVersion);
                    // An empty culture name gives the invariant culture, so a neutral assembly is
                    // requested.
                    aName.CultureInfo = new CultureInfo("");
                    byte[]	b = {0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00};

                    aName.SetPublicKeyToken(b);

                    aTXKernel = Load(aName);

                    // load txtools assembly
                    aName.Name = "txtools";
                    // Only the name and version change; the culture and public key token carry
                    // over from the txkernel name.
                    aName.Version = new System.Version(strTXToolsVersion);
                    aTXTools = Load(aName);

                    // create types
                    tTXKernel = aTXKernel.GetType("NorvoZo.TXKernel");
                    // GetType with a name returns null when the type is absent, and the Invoke
                    // step that follows then throws into the catch block.
                    tTXTools = aTXTools.GetType("NorvoZo.txtools");

                    // initialize
                    tTXKernel.GetMethod(Initialize).Invoke(null, null);
                    // The kernel is initialized before the tools; both methods are static, hence
                    // the null target and the null argument list.
                    tTXTools.GetMethod(Initialize).Invoke(null, null);
                }
                catch (Exception e)
                {
                    // The count is still zero here, so Dispose skips Terminate and only marks this
                    // instance disposed before the exception is rethrown.
                    Dispose(false);
                    throw e;
                }
            }

            // Reached only when loading succeeded or had already been done; each constructed
            // instance adds one, matched by one decrement in Dispose.
            Interlocked.Increment(ref m_nRefCount);
        }
        /// <summary>
        /// Thin wrapper over Assembly.Load; a missing or mismatched assembly surfaces as an
        /// exception that the constructor catches.
        /// </summary>
        private Assembly Load( AssemblyName aName) 
        {
            return Assembly.Load(aName);
        }
        #endregion

        #region "overrided methods"

        /// <summary>
        /// Ignores the disposing flag, so the finalizer path and an explicit Dispose do the same
        /// work. The greater-than-zero check keeps the count from going negative, and when the
        /// decrement reaches zero the kernel's Terminate runs before the tools'.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if( this.m_disposed == false ) 
            {
                if(m_nRefCount > 0) 
                {
                    if(Interlocked.Decrement(ref m_nRefCount) == 0) 
                    {

                        // terminate
                        if( tTXKernel != null )
                            tTXKernel.GetMethod(Terminate).Invoke(null, null);

                        if( tTXTools != null )
                            tTXTools.GetMethod(Terminate).Invoke(null, null);
                    }
                }
            }

            // Set even when nothing was released, so a second call on the same instance never
            // decrements again.
            this.m_disposed = true;
        }

        /// <summary>
        /// Returns 0 when the kernel type was never resolved; otherwise it unboxes the int result
        /// of the static GetErrorCode.
        /// </summary>
        internal override int GetErrorCode()
        {
            if( tTXKernel != null )
                return (int)tTXKernel.GetMethod("GetErrorCode").Invoke(null, null);

            return 0;
        }

        internal override int GetVersion()
        {
            if( tTXKernel != null )
                return (int)tTXKernel.GetMethod("GetVersion").Invoke(null, null);

            return 0;
        }

        /// <summary>
        /// Passes the key as the single argument of the kernel's static VerifyLicenseKey and
        /// unboxes the result to int; returns 0 when no kernel type is loaded.
        /// </summary>
        internal int VerifyLicenseKey(string strLicenseKey)
        {
            if( tTXKernel != null )
            {
                object[] args = {strLicenseKey};

                return (int)tTXKernel.GetMethod("VerifyLicenseKey").Invoke(null, args);
            }

            return 0;
        }

        /// <summary>
        /// Returns the base directory if the filter DLL is there, otherwise the relative search
        /// path if the filter is there, otherwise null. Example: with base directory D and relative
        /// path bin, and the filter only under D\bin, the result is D\bin.
        /// </summary>
        internal override string GetAlternativeSearchPath()
        {
            string strPath = AppDomain.CurrentDomain.BaseDirectory;
            string strFullPath = Path.Combine(strPath, AssemblyHelper.strTX_FILTER);

            if (File.Exists(strFullPath))
                strFullPath = strPath;
            else
            {
                string rpath = AppDomain.CurrentDomain.RelativeSearchPath;

                // Reset so that null is returned when there is no relative search path.
                strFullPath = null;

                if( rpath != null ) 
                {
                    // RelativeSearchPath is relative to the base directory, so it is rooted here
                    // before probing.
                    rpath = Path.Combine( strPath, rpath );
                    strFullPath = Path.Combine( rpath, AssemblyHelper.strTX_FILTER );
                    strFullPath = ( File.Exists(strFullPath) ) ? rpath : null;
                }
            }

            return strFullPath;
        }
        #endregion
    }
}
