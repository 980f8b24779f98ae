/*
 * Decides whether a control instance may be used and at what license level. GetLicense takes a key
 * from the registry at design time; at run time it takes the key from an embedded license
 * resource, a compiled .licenses resource or the LicenseContext. It wraps the key in a
 * ControlLicense, and ResolveLevel then asks LicenseValidator for the level, throwing or yielding
 * null when the level is not one of the five accepted ones. When its own key, resource or license
 * is missing, the Server product falls back to WinForms and then Wpf. Every LicenseValidator call
 * in ResolveLevel runs under one static mutex shared by all instances.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Resources;
using NorvoZo;
using System.IO;
using System.Text;
using System.Globalization;
using SGB = System.Globalization.CultureInfo;
using Microsoft.Win32;
using System.Threading;

namespace Licensing
{
    public class ControlLicenseProvider : LicenseProvider
    {        
        /// <summary>
        /// A registry license value exactly KeyOffset + KeyLength = 57 characters long holds the
        /// key in its last 13 characters, and GetLicense only accepts keys of KeyLength characters
        /// without question.
        /// </summary>
        const int KeyOffset = 44;
        const int KeyLength = 13;
        const int KeySuffixLength = 36;

        /// <summary>
        /// Held around the LicenseValidator calls in ResolveLevel so concurrent license checks in
        /// this process run one at a time; it starts unowned.
        /// </summary>
        private static Mutex licenseMutex = new Mutex(false);

        /// <summary>
        /// Builds a ControlLicense for an IObteZo instance and sets its level from ResolveLevel,
        /// either throwing or returning null on failure depending on allowExceptions.
        /// </summary>
        public override System.ComponentModel.License GetLicense(
            LicenseContext context, 
            Type type, 
            object instance, 
            bool allowExceptions)
        {
            License l = null;
            string key = string.Empty;
            // Any other instance leaves the license null and the key empty, so the call either
            // throws below or returns null.
            IObteZo control = instance as IObteZo;
            if (control != null)
            {
                // Either the context or the control's own report can put the check into design
                // mode.
                if (context.UsageMode == LicenseUsageMode.Designtime || 
                    control.GetIsInDesignMode() == 2)
                {
                    // design time
                    key = GetDesignTimeKey(control);
                    // An empty key from a missing registry entry is not stored in the context.
                    if (key.Length > 0)
                        context.SetSavedLicenseKey(type, key);

                    // The level starts as Trial and is replaced by ResolveLevel below.
                    l = new ControlLicense(key, LicenseLevel.Trial,
                         LicenseUsageMode.Designtime);
                }
                else
                {
                    // runtime
                    if (Environment.Version.Major >= 5)
                    {
                        // On runtimes of major version 5 or above, an embedded license resource is
                        // tried first, then the compiled .licenses resource of the entry assembly.
                        key = GetEmbeddedLicenseKey(control.GetEntryAssembly(), control.GetControlType());
                        
                        if (key == null)
                        {
                            bool licx;
                            key = FindLicenseKey(type, control.GetEntryAssembly(), out licx);

                            // licx is set only when the .licenses resource does not start with a
                            // zero byte, so the context is asked to read it instead; any other
                            // mismatch leaves the key null.
                            if (licx)
                                key = context.GetSavedLicenseKey(type, control.GetEntryAssembly());
                        }
                    }
                    else
                        key = context.GetSavedLicenseKey(type,
                            control.GetEntryAssembly());

                    l = new ControlLicense(key, LicenseLevel.Trial,
                        LicenseUsageMode.Runtime);
                }
            }

            // Both operands are always evaluated. A missing key, or one not exactly 13 characters
            // long, throws only when the caller allows exceptions; otherwise ResolveLevel decides
            // the license, and a refused one gives null.
            if ((key == null || !(key.Length == KeyLength)) & allowExceptions)
            {
                ResourceManager resourceManager = new ResourceManager(typeof(ObteZoCore));
                throw new LicenseException(type, instance, resourceManager.GetString("ERR_NOLICENSE") + type.FullName);
            }

            if (l != null)
            {
                // ResolveLevel throws for any unaccepted level; that exception propagates when
                // allowExceptions is true and otherwise turns the result into null.
                try { ((ControlLicense)l).Level = ResolveLevel((ControlLicense)l, instance); }
                catch (LicenseException) when (!allowExceptions) { l = null; }
            }

            return l;
        }

        /// <summary>
        /// Gets the level from LicenseValidator under licenseMutex: at design time by product and
        /// version key, at run time by version key and license key. Only Standard, Professional,
        /// Enterprise, Server and Trial are returned; TrialExpired throws the trial-expired
        /// message, and every other value, including 0 for a non-IObteZo instance, throws the
        /// no-license message.
        /// </summary>
        internal static LicenseLevel ResolveLevel(ControlLicense l, object instance)
        {
            LicenseLevel ls = 0;
            IObteZo control = instance as IObteZo;

            licenseMutex.WaitOne();
            if (control != null)
            {
                ControlProduct controlType = control.GetControlType();
                // designer
                if (l.UsageMode == LicenseUsageMode.Designtime)
                {
                    // check local license first
                    ls = LicenseValidator.GetLevel(controlType, control.GetVersionKey());

                    // A Server control with no local license or an expired trial takes a valid
                    // WinForms level, or failing that the level checked for Wpf under ServerCode.
                    if (controlType == ControlProduct.Server && 
                        (ls == 0 || ls == LicenseLevel.TrialExpired))
                    {
                        // winforms license
                        LicenseLevel p = LicenseValidator.GetLevel(ControlProduct.WinForms, LicenseCodes.WinFormsCode);

                        // wpf license
                        if (p == 0)
                            p = LicenseValidator.GetLevel(ControlProduct.Wpf, LicenseCodes.ServerCode);

                        // use for server too if winforms license is valid
                        if (p != 0)
                            ls = p;                        
                    }
                }
                else
                {
                    // runtime

                    ls = LicenseValidator.GetLevel(
                        control.GetVersionKey(),
                        l.LicenseKey);

                    // At run time a Server key is checked a second time against ServerCode when
                    // the version key yields nothing.
                    if (controlType == ControlProduct.Server && ls == 0)
                        // wpf license
                        ls = LicenseValidator.GetLevel(LicenseCodes.ServerCode, l.LicenseKey);
                }
            }

            // Released before the level is tested, so the exceptions below are thrown with the
            // mutex already free.
            licenseMutex.ReleaseMutex();

            if (ls != LicenseLevel.Standard && ls != LicenseLevel.Professional && ls != LicenseLevel.Enterprise && 
                ls != LicenseLevel.Server && ls != LicenseLevel.Trial)
            {
                ResourceManager resourceManager = new ResourceManager(typeof(ObteZoCore));

                if (ls == LicenseLevel.TrialExpired)
                    throw new LicenseException(instance.GetType(), instance, resourceManager.GetString("ERR_TRIALEXPIRED"));

                throw new LicenseException(instance.GetType(), instance, resourceManager.GetString("ERR_NOLICENSE") + instance.GetType().FullName);
            }

            return ls;
        }

        /// <summary>
        /// Returns the registry key for the control's product. For Server, getting the value name
        /// back instead of a key triggers a local validator check. An empty result or an expired
        /// trial then switches to the WinForms key, then the Wpf key, keeping the Server result if
        /// both are empty.
        /// </summary>
        private string GetDesignTimeKey(IObteZo instance)
        {
            ControlProduct controlType = instance.GetControlType();
            string key = GetRegistryKey(controlType);

            if (controlType == ControlProduct.Server)
            {
                LicenseLevel iLicenseState = 0;
                if (key == LicenseValueNames.ServerValueName)
                    // server control

                    iLicenseState = LicenseValidator.GetLevel(controlType, instance.GetVersionKey());
                
                if (key == string.Empty || iLicenseState == LicenseLevel.TrialExpired)
                {
                    string keyWinForms = GetRegistryKey(ControlProduct.WinForms);

                    if (keyWinForms == string.Empty)
                        keyWinForms = GetRegistryKey(ControlProduct.Wpf);

                    if (keyWinForms != string.Empty)
                        key = keyWinForms;
                }
            }

            return key;
        }

        /// <summary>
        /// Reads the default value of HKEY_CLASSES_ROOT\Licenses\&lt;product GUID&gt;. It returns
        /// empty when the subkey is missing and the 13 characters from offset 44 (characters 44 to
        /// 56) when the value is 57 characters long. Otherwise it returns the product's value name
        /// to mark that no key was found.
        /// </summary>
        private string GetRegistryKey(ControlProduct controlType)
        {
            string keyString = string.Empty;
            
            string clsId = null;
            string localKey = null;

            switch (controlType)
            {
                case ControlProduct.Server:
                    clsId = LicenseGuids.ServerGuid;
                    localKey = LicenseValueNames.ServerValueName;
                    break;
                case ControlProduct.WinForms:
                    clsId = LicenseGuids.WinFormsGuid;
                    localKey = LicenseValueNames.WinFormsValueName;
                    break;
                case ControlProduct.Wpf:
                    clsId = LicenseGuids.WpfGuid;
                    localKey = LicenseValueNames.WpfValueName;
                    break;
            }

            RegistryKey k = Registry.ClassesRoot.OpenSubKey("Licenses\\" + clsId);
            
            if (k != null)
            {
                string l = (string)k.GetValue(null);

                if (l.Length == KeyOffset + KeyLength)
                    keyString = l.Substring(KeyOffset, KeyLength);
                else
                    keyString = localKey;

                k.Close();
            }
            return keyString;
        }

        internal static string FindLicenseKey(
            Type type,
            Assembly resourceAssembly,
            out bool licenseFile)
        {
            string key = null;
            string tname = type.AssemblyQualifiedName;
            licenseFile = false;

            if (resourceAssembly == null)
                resourceAssembly = Assembly.GetEntryAssembly();
            if (resourceAssembly != null)
            {
                Stream stream = null;
                string licensesName = "";
                string assemblyFileName = null;
                string location = resourceAssembly.Location;
                if (location != string.Empty)
                {
                    assemblyFileName = Path.GetFileName(location);
                    licensesName = assemblyFileName + ".licenses";
                    stream = resourceAssembly.GetManifestResourceStream(licensesName);
                }
                if (stream == null)
                {
                    string foundName = null;
                    CompareInfo compareInfo = SGB.InvariantCulture.CompareInfo;
                    string assemblyName = resourceAssembly.GetName().Name;
                    foreach (string resourceName in resourceAssembly.GetManifestResourceNames())
                    {
                        if (compareInfo.Compare(resourceName, licensesName, CompareOptions.IgnoreCase) == 0)
                        {
                            foundName = resourceName;
                            break;
                        }
                        if (compareInfo.Compare(resourceName, assemblyName + ".exe.licenses", CompareOptions.IgnoreCase) == 0)
                        {
                            foundName = resourceName;
                            // With no location, the file name is rebuilt from the matched suffix,
                            // because ReadLicenseKey compares it with the name stored in the
                            // resource.
                            if (assemblyFileName == null)
                                assemblyFileName = assemblyName + ".exe";
                            break;
                        }
                        if (compareInfo.Compare(resourceName, assemblyName + ".dll.licenses", CompareOptions.IgnoreCase) == 0)
                        {
                            foundName = resourceName;
                            if (assemblyFileName == null)
                                assemblyFileName = assemblyName + ".dll";
                            break;
                        }
                    }
                    if (foundName != null)
                    {
                        stream = resourceAssembly.GetManifestResourceStream(foundName);
                    }
                }
                if (stream != null)
                {
                    // Upper-cased because ReadLicenseKey compares it exactly with the stored
                    // assembly file name.
                    key = ReadLicenseKey(stream, assemblyFileName.ToUpperInvariant(), tname, out licenseFile);
                }
            }
            return key;
        }

        /// <summary>
        /// Walks a serialized Hashtable byte by byte and returns null at the first marker, count or
        /// name that differs from the expected layout. Keys and values are two string arrays of
        /// equal length, and the value at typeName's position among the keys is returned; for
        /// example, keys [A, T] with typeName T give typeIndex 1 and the second value.
        /// </summary>
        private static string ReadLicenseKey(Stream stream, string assemblyFileName, string typeName, out bool licenseFile)
        {
            int typeIndex = -1;
            BinaryReader reader = new BinaryReader(stream);
            licenseFile = false;

            // A non-zero first byte means a different format; licenseFile tells the caller to let
            // the LicenseContext read it.
            if (reader.ReadByte() != 0)
            {
                licenseFile = true;
                return null;
            }

            reader.ReadInt32();
            reader.ReadInt32();
            if (reader.ReadInt32() != 1 || reader.ReadInt32() != 0 || reader.ReadByte() != 16)
                return null;

            reader.ReadInt32();
            if (reader.ReadInt32() != 2 || reader.ReadByte() != 6)
                return null;

            reader.ReadInt32();
            // The stored assembly file name must equal the upper-cased name passed in.
            string value = reader.ReadString();
            if (value != assemblyFileName || reader.ReadByte() != 9)
                return null;

            reader.ReadInt32();
            if (reader.ReadByte() != 4)
                return null;

            reader.ReadInt32();
            value = reader.ReadString();
            if (value != "System.Collections.Hashtable")
                return null;

            // The class record must list exactly 7 members; their names are read and skipped.
            int memberCount = reader.ReadInt32();
            if (memberCount != 7)
                return null;

            for (int i = 0; i < memberCount; i++)
                reader.ReadString();

            byte[] memberTypes = new byte[memberCount];
            for (int i = 0; i < memberCount; i++)
                memberTypes[i] = reader.ReadByte();

            // For member type 0 or 7 the following byte replaces the entry in memberTypes, so the
            // checks on members 0, 1 and 4 below compare those extra bytes; type 3 carries a
            // string that is read and dropped.
            for (int i = 0; i < memberCount; i++)
            {
                switch (memberTypes[i])
                {
                    case 0:
                    case 7:
                        memberTypes[i] = reader.ReadByte();
                        break;
                    case 3:
                        value = reader.ReadString();
                        break;
                }
            }

            if (memberTypes[0] != 11)
                return null;

            reader.ReadSingle();
            if (memberTypes[1] != 8)
                return null;

            reader.ReadInt32();
            if (reader.ReadByte() != 10 || reader.ReadByte() != 10 || memberTypes[4] != 8)
                return null;

            reader.ReadInt32();
            if (reader.ReadByte() != 9)
                return null;

            // The ids of the keys and values arrays are kept so the arrays that follow can be
            // matched to them.
            int keysId = reader.ReadInt32();
            if (reader.ReadByte() != 9)
                return null;

            int valuesId = reader.ReadInt32();
            if (reader.ReadByte() != 16 || reader.ReadInt32() != keysId)
                return null;

            int entryCount = reader.ReadInt32();
            string[] keys = new string[entryCount];
            int index;
            // Each key must be a string record; any other record ends the loop early, leaving
            // index short of entryCount, which returns null.
            for (index = 0; index < entryCount; index++)
            {
                if (reader.ReadByte() != 6)
                    break;

                reader.ReadInt32();
                keys[index] = reader.ReadString();
                if (keys[index] == typeName)
                    typeIndex = index;
            }

            if (index != entryCount || typeIndex == -1)
                return null;

            // The values array must carry the recorded id and the same count as the keys.
            if (reader.ReadByte() != 16 || reader.ReadInt32() != valuesId || reader.ReadInt32() != entryCount)
                return null;

            for (index = 0; index < entryCount; index++)
            {
                if (reader.ReadByte() != 6)
                    break;

                reader.ReadInt32();
                value = reader.ReadString();
                // Returns as soon as the matching position is reached, without reading the
                // remaining values.
                if (index == typeIndex)
                    return value;
            }

            return null;
        }

        /// <summary>
        /// Reads the product's embedded license file from asm, or from the entry assembly when asm
        /// is null, as ASCII and returns the 13 characters starting at position 80 (characters 80
        /// to 92). Server falls back to the WinForms file and then the Wpf file. Null is returned
        /// when no resource is found or the assembly has an empty location.
        /// </summary>
        private string GetEmbeddedLicenseKey(Assembly asm, ControlProduct controlType)
        {
            string license = null;
            
            string resourceName = null;

            switch (controlType)
            {
                case ControlProduct.Server:
                    resourceName = LicenseFileNames.ServerLicenseFile;
                    break;
                case ControlProduct.WinForms:
                    resourceName = LicenseFileNames.WinFormsLicenseFile;
                    break;
                case ControlProduct.Wpf:
                    resourceName = LicenseFileNames.WpfLicenseFile;
                    break;
            }

            if (asm == null)
                asm = Assembly.GetEntryAssembly();
            if (asm != null)
            {
                string s = asm.Location;

                if (s != string.Empty)
                {
                    Stream st = FindLicenseResource(asm, s, resourceName);
                    if (controlType == ControlProduct.Server && st == null)
                    {
                        st = FindLicenseResource(asm, s, LicenseFileNames.WinFormsLicenseFile);
                        if (st == null)
                            st = FindLicenseResource(asm, s, LicenseFileNames.WpfLicenseFile);
                    }
                    if (st != null)
                    {
                        license = new StreamReader(st,
                                System.Text.Encoding.ASCII).ReadToEnd();

                        license = license.Substring(80, KeyLength);
                    }
                }
            }

            return license;
        }

        /// <summary>
        /// Tries the name &lt;assembly file name without extension&gt;.&lt;resourceName&gt; first,
        /// e.g. MyApp.norvozo.winforms.license for MyApp.exe. It then takes the first manifest name
        /// containing resourceName as a case-sensitive substring, and returns null when neither
        /// exists.
        /// </summary>
        private Stream FindLicenseResource(Assembly currentAsm, string currentLocation, string resourceName)
        {
            Stream stream = currentAsm.GetManifestResourceStream(
                Path.GetFileNameWithoutExtension(currentLocation) + "." + resourceName);

            if (stream == null)
            {
                foreach (string res in currentAsm.GetManifestResourceNames())
                {
                    if (res.Contains(resourceName))
                    {
                        stream = currentAsm.GetManifestResourceStream(res);
                        break;
                    }
                }
            }

            return stream;
        }
    }
}
