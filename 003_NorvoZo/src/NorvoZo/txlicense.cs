/*
 * Implements component licensing with a License subclass and a LicenseProvider that both call one
 * native entry point, TX_WndProc. At design time the provider gets a result code and a key from
 * the native side, then saves the key into the license context. At run time it reads the saved key
 * back and passes it to the native check. A license is issued only when the returned code equals
 * one of five constants. Validate is a separate direct check that wraps whatever code comes back.
 */
using System;
using System.Text;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace NorvoZo
{
    #region TXLicense

    /// <summary>
    /// Holds the key and the numeric code returned by the native check. Dispose does nothing, so
    /// the object holds no resources to release.
    /// </summary>
    internal class TXLicense : System.ComponentModel.License
    {
        #region Constructors

        internal TXLicense(string strKey, int iType)
        {
            m_strKey = strKey;
            m_iType = iType;
        }
		#endregion

        #region Overridden Members of class License

        public override string LicenseKey
		{
			get
			{
                return m_strKey;
			}
		}

        public override void Dispose()
        {
            return;
        }
        
        #endregion

        #region Constants and member data

        /// <summary>
        /// GetLicense compares the native return code against L1 to L5. L6 is not among the
        /// accepted codes there.
        /// </summary>
        internal const int L1 = 256;
        internal const int L2 = 65536;
        internal const int L3 = 1048576;
        internal const int L4 = 16777216;
        internal const int L5 = 268435456;
        internal const int L6 = 4096;

        private string m_strKey;
        private int m_iType;

        #endregion

        #region Accessors
        /// <summary>
        /// This is the code the native call returned when the license was created. Validate stores
        /// it without checking, so it may be any value.
        /// </summary>
        internal int LicenseType
        {
            get
            {
                return m_iType;
            }
        }
        #endregion

    }
    
	#endregion

    #region TXLicenseProvider

    internal class TXLicenseProvider : LicenseProvider
    {
        #region Constants and member data

        /// <summary>
        /// Sets the capacity of the StringBuilder that the native side writes the design-time key
        /// into.
        /// </summary>
        internal const int MDLS = 64;
        internal const int LKL = 13;

        #endregion

        #region Structures

        internal enum TM: int
        {
            MSG1 = 1340,
			MSG2 = 1344,
			MSG3 = 1345
        };

        #endregion

        #region PInvokes

        /// <summary>
        /// Both overloads bind the same native entry point. One passes a StringBuilder for the
        /// library to fill, the other passes an ANSI string in.
        /// </summary>
        [DllImport("tx15.dll", CharSet = CharSet.Ansi, EntryPoint = "TX_WndProc")]
        protected static extern int TX_WndProc(int hWnd, int msg,
                                              int wParam, StringBuilder szKey);

        [DllImport("tx15.dll", CharSet = CharSet.Ansi, EntryPoint = "TX_WndProc")]
        protected static extern int TX_WndProc(int hWnd, int msg,
                                              int wParam, string sKey);

        #endregion

        #region Constructors

        public TXLicenseProvider()
        {
        } 
		#endregion

        #region internal methods

        /// <summary>
        /// Returns a license for any key, because no result code is rejected here. Callers must
        /// inspect LicenseType themselves.
        /// </summary>
        internal static TXLicense Validate(string strLicenseKey)
        {
            int iRet = TX_WndProc(0, (int)TM.MSG3, 0, strLicenseKey);            

            return new TXLicense(strLicenseKey, iRet);
        }

        #endregion

        #region Overridden Members of class LicenseProvider

        /// <summary>
        /// Only instances implementing IObteZo get a license. Any other instance falls through and
        /// gets null without an exception.
        /// </summary>
        public override License GetLicense(
            LicenseContext context,
            Type type,
            object instance,
            bool allowExceptions)
        {
            License lcReturn = null;
            string sKey = string.Empty;
            int iRet = 0;

            //if the instance is the obtezo
            if (instance is NorvoZo.IObteZo)
            {
                if (context.UsageMode == LicenseUsageMode.Designtime)
                {
                    // At design time, the first message's return value is the code that gets
                    // checked. The second message fills sbKey with the key that is later saved.
                    iRet = TX_WndProc(0, (int)TM.MSG1, 1, (string)null);
                    StringBuilder sbKey = new StringBuilder(MDLS);
                    TX_WndProc(0, (int)TM.MSG2, 0, sbKey);
                    sKey = sbKey.ToString();
                }
                else
                {
                    // At run time, the key saved at design time is read back and sent with the
                    // third message. A null key is passed on unchanged.
                    sKey = context.GetSavedLicenseKey(type, (Assembly)null);
                    iRet = TX_WndProc(0, (int)TM.MSG3, 0, sKey);
                }

                // Any other code, including 0, produces no license.
                if (iRet == TXLicense.L3 || 
                    iRet == TXLicense.L1 || 
                    iRet == TXLicense.L4 || 
                    iRet == TXLicense.L5 || 
                    iRet == TXLicense.L2)
                {
                    if (context.UsageMode == LicenseUsageMode.Designtime)
                    {
                        // The key is stored only at design time, so the run-time branch has a
                        // saved key to read back.
                        context.SetSavedLicenseKey(type, sKey);
                    }
                    lcReturn = new TXLicense(sKey, iRet);
                }
                else if (allowExceptions)
                {
                    // The error text comes from ObteZoCore's resources, with the type's full name
                    // appended. When allowExceptions is false, null is returned instead.
                    ResourceManager rm = new ResourceManager(typeof(NorvoZo.ObteZoCore));
                    throw new LicenseException(type, instance, rm.GetString("ERR_NOLICENSE") + type.FullName);
                }
            }

            return lcReturn;
        }
        #endregion
    }
    #endregion

}
