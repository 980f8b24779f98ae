/*
 * Wraps a spelling engine that is loaded at run time from an external assembly, and reaches every
 * engine type and member through reflection, so nothing here refers to those types at compile
 * time. The static constructor locates and loads the assembly once, then caches the Type,
 * MethodInfo and PropertyInfo objects. The instance members apply these cached objects to the
 * engine object held in Instance. The other proxy classes read SpellAssembly in their own static
 * constructors, which forces this setup to run first and makes them share the one loaded assembly.
 * Results that are themselves engine objects come back wrapped in further proxy classes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using App.Overlays;

namespace App.Proofing
{
    internal class SpellChecker : NorvoZo.Web.Server.Process.ProxyClasses.ProxyClass
    {
        public enum SpellOperation
        {
            None,
            Spelling,
            Thesaurus,
            Dictionary,
            Language,
            Synonym,
            Ignore,
            Correction,
            Suggestion
        }

        /// <summary>
        /// These are bit flags with power-of-two values, so they combine with |. For example, Word
        /// | Prefix is 9. The IgnoreWord getter and setter pass them through reflection as they
        /// are.
        /// </summary>
        public enum IgnoreWordFlags
        {
            Word = 1,
            Phrase = 2,
            Prefix = 8,
            Suffix = 0x10,
            Regex = 0x20,
            Wildcard = 0x40
        }

        /// <summary>
        /// Bit flags passed unchanged to the reflected IgnoreCase property.
        /// </summary>
        public enum IgnoreCaseFlags
        {
            Upper = 1,
            Lower = 2,
            Capitalized = 4,
            Mixed = 8,
            Title = 0x10,
            Digit = 0x20,
            Symbol = 0x40
        }

        /// <summary>
        /// Stays null when the assembly could not be loaded, and every other cached member then
        /// stays null too. The parameterless constructor checks this field so that it skips
        /// creating an engine object in that case.
        /// </summary>
        private static readonly System.Type spellType;

        private static readonly System.Reflection.MethodInfo createMethod;

        private static readonly System.Reflection.MethodInfo createSynonymsMethod;

        private static readonly System.Reflection.PropertyInfo spellingCorrectionUIProviderProperty;

        private static readonly System.Reflection.PropertyInfo dictionariesProperty;

        private static readonly System.Reflection.PropertyInfo synonymListsProperty;

        private static readonly System.Reflection.PropertyInfo languageProperty;

        private static readonly System.Reflection.PropertyInfo availableSynonymListsProperty;

        private static readonly System.Reflection.PropertyInfo ignoreWordProperty;

        private static readonly System.Reflection.PropertyInfo ignoreCaseProperty;

        private static readonly System.Reflection.PropertyInfo availableDictionariesProperty;

        private static readonly Assembly spellAssembly;

        /// <summary>
        /// LoadSpellAssembly walks this array in order to build registry key names. Field
        /// initializers run before the static constructor body, so the array is ready when the
        /// loader needs it.
        /// </summary>
        private static readonly string[] productVariants = new string[2] { "Windows Forms", "WPF" };

        public static Assembly SpellAssembly
        {
            get
            {
                return spellAssembly;
            }
        }

        /// <summary>
        /// Resolves everything the instance members need, once. If no assembly is found it returns
        /// early and all cached members stay null, so any member other than the constructors needs
        /// a loaded assembly.
        /// </summary>
        static SpellChecker()
        {
            spellAssembly = LoadSpellAssembly();
            if (SpellAssembly == null)
            {
                return;
            }
            spellType = SpellAssembly.GetType("NorvoZo.Proofing.TXSpell");
            createMethod = spellType.GetMethod("Create");
            System.Type synonymListType = SpellAssembly.GetType("NorvoZo.Proofing.SynonymList");
            // Selects the overload by its exact parameter types, string and SynonymList. A lookup
            // by name alone throws AmbiguousMatchException when the type has more than one
            // overload with that name.
            createSynonymsMethod = spellType.GetMethod("CreateSynonyms", new System.Type[2]
            {
                typeof(string),
                synonymListType
            });
            spellingCorrectionUIProviderProperty = spellType.GetProperty("SpellingCorrectionUIProvider");
            dictionariesProperty = spellType.GetProperty("Dictionaries");
            synonymListsProperty = spellType.GetProperty("SynonymLists");
            languageProperty = spellType.GetProperty("Language");
            availableSynonymListsProperty = spellType.GetProperty("AvailableSynonymLists");
            ignoreWordProperty = spellType.GetProperty("IgnoreWord");
            ignoreCaseProperty = spellType.GetProperty("IgnoreCase");
            availableDictionariesProperty = spellType.GetProperty("AvailableDictionaries");
        }

        /// <summary>
        /// Creates a new engine object through its parameterless constructor. When the assembly is
        /// missing, no object is created and Instance is not assigned here.
        /// </summary>
        public SpellChecker()
            : base(null)
        {
            if (spellType == null)
            {
                return;
            }
            base.Instance = Activator.CreateInstance(spellType);
        }

        /// <summary>
        /// Wraps an engine object that already exists instead of creating a new one.
        /// </summary>
        public SpellChecker(object instance)
            : base(null)
        {
            base.Instance = instance;
        }

        public SpellingCorrectionUIProviderProxy SpellingCorrectionUIProvider
        {
            get
            {
                // Each read builds a new proxy around the current property value, so two reads
                // return two distinct proxy objects.
                return new SpellingCorrectionUIProviderProxy(spellingCorrectionUIProviderProperty.GetValue(base.Instance));
            }
        }

        public DictionaryCollectionProxy Dictionaries
        {
            get
            {
                return new DictionaryCollectionProxy(dictionariesProperty.GetValue(base.Instance));
            }
        }

        public SynonymListCollectionProxy SynonymLists
        {
            get
            {
                return new SynonymListCollectionProxy(synonymListsProperty.GetValue(base.Instance));
            }
        }

        /// <summary>
        /// Read and written as a plain string, unlike SynonymListProxy.Language, which is read as a
        /// CultureInfo.
        /// </summary>
        public string Language
        {
            get
            {
                return (string)languageProperty.GetValue(base.Instance);
            }
            set
            {
                languageProperty.SetValue(base.Instance, value);
            }
        }

        public string[] AvailableSynonymLists
        {
            get
            {
                return (string[])availableSynonymListsProperty.GetValue(base.Instance);
            }
        }

        /// <summary>
        /// The getter unboxes the reflected value directly into IgnoreWordFlags, and the setter
        /// hands the boxed flags to SetValue. The bit values declared above therefore have to match
        /// the engine's own values.
        /// </summary>
        public IgnoreWordFlags IgnoreWord
        {
            get
            {
                return (IgnoreWordFlags)ignoreWordProperty.GetValue(base.Instance);
            }
            set
            {
                ignoreWordProperty.SetValue(base.Instance, value);
            }
        }

        public IgnoreCaseFlags IgnoreCase
        {
            get
            {
                return (IgnoreCaseFlags)ignoreCaseProperty.GetValue(base.Instance);
            }
            set
            {
                ignoreCaseProperty.SetValue(base.Instance, value);
            }
        }

        public string[] AvailableDictionaries
        {
            get
            {
                return (string[])availableDictionariesProperty.GetValue(base.Instance);
            }
        }

        /// <summary>
        /// Passes null as the argument array, which Invoke accepts for a method that takes no
        /// parameters.
        /// </summary>
        public void Create()
        {
            createMethod.Invoke(base.Instance, null);
        }

        /// <summary>
        /// Passes the raw engine object behind synonymList, not the proxy, because the reflected
        /// signature expects the real SynonymList type. The result is cast to
        /// IEnumerable&lt;object&gt; and each element is wrapped in a SynonymGroupProxy. ToArray
        /// runs the query immediately. A null return makes Select throw ArgumentNullException.
        /// </summary>
        public SynonymGroupProxy[] CreateSynonyms(string text, SynonymListProxy synonymList)
        {
            return (from o in (IEnumerable<object>)createSynonymsMethod.Invoke(base.Instance, new object[2] { text, synonymList.Instance })
                select new SynonymGroupProxy(o)).ToArray();
        }

        private static Assembly LoadSpellAssembly()
        {
            Assembly result = null;
            string installFolder = null;
            AssemblyName assemblyName = new AssemblyName();
            assemblyName.Name = "TXSpell";
            assemblyName.Version = new Version(10, 0, 900, 500);
            byte[] pKT = new byte[8] { 107, 131, 254, 154, 117, 207, 182, 56 };
            assemblyName.SetPublicKeyToken(pKT);
            // The file check only decides whether to try. Assembly.Load then binds by identity
            // under the runtime's normal rules, not by this file path.
            if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "TXSpell.dll"))
            {
                try
                {
                    result = Assembly.Load(assemblyName);
                }
                catch
                {
                }
            }
            if (result != null)
            {
                return result;
            }
            // Nested search. For each variant, the inner loop tries every folder key and stops at
            // the first subkey that exists, even if that key's default value is empty. The outer
            // loop stops only once a non-empty folder has been read. With major version 10, the
            // key name contains 10.0 and ends with the variant.
            foreach (string productVariant in productVariants)
            {
                foreach (string folderKey in EditorBridge.assemblyFolderKeys)
                {
                    Microsoft.Win32.RegistryKey registryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey($"{folderKey}TX Spell {assemblyName.Version.Major}.0 .NET for {productVariant}");
                    if (registryKey != null)
                    {
                        // GetValue(null) reads the key's default value. A value that is not a
                        // string makes this cast throw.
                        installFolder = (string)registryKey.GetValue(null);
                        break;
                    }
                }
                if (!string.IsNullOrEmpty(installFolder))
                {
                    break;
                }
            }
            if (!string.IsNullOrEmpty(installFolder) && Directory.Exists(installFolder))
            {
                string dllPath = $"{installFolder}{Path.DirectorySeparatorChar}TXSpell.dll";
                if (File.Exists(dllPath))
                {
                    try
                    {
                        result = Assembly.LoadFrom(dllPath);
                        if (!result.GetName().Version.Equals(assemblyName.Version))
                        {
                            result = null;
                        }
                    }
                    catch
                    {
                    }
                }
            }
            return result;
        }
    }
}
