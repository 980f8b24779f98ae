/*
 * Holds a document's export and proofing options (PFX file and password, PDF password settings,
 * PdfA, output filename and format, spell-check switches) and moves them between three forms.
 * LoadFromObteZo fills it from a server text view, LoadFromDictionary from a loosely typed
 * key/value map, and ToTransferObject returns a nested anonymous object. Both loaders also fill an
 * embedded SpellCheckSettings, whose Changed event is raised again here as
 * SpellCheckSettingsChanged with the changed instance attached. DocumentDirty raises
 * DocumentDirtyChanged only when its value actually flips.
 */
using System;
using System.Collections.Generic;

using App.Proofing;

namespace App.Overlays
{
    internal class DocumentExportSettings
    {
        /// <summary>
        /// Backing field for DocumentDirty; it is assigned only inside that property's setter, so
        /// every change goes through the notification check.
        /// </summary>
        bool fieldIsDirty;
        /// <summary>
        /// LoadFromDictionary fills this by Base64-decoding the "pfxFile" string, and SetDefaults
        /// resets it to an empty array rather than null.
        /// </summary>
        byte[] fieldpfxFile;
        string fieldpfxFilePassword;
        bool fieldenforcePDFDocumentPassword;
        string fieldpdfDocumentPassword;
        bool fieldpdfa;

        private bool languageDetectionEnabled;
        private bool hyphenationEnabled;

        private string filename;
        private NorvoZo.Web.StreamType streamType;
        private NorvoZo.CssSaveMode cssSaveMode;

        /// <summary>
        /// Every SetDefaults call replaces this with a fresh instance, so it is non-null from
        /// construction on.
        /// </summary>
        SpellCheckSettings spellCheckSettings;

        /// <summary>
        /// Backing delegate for DocumentDirtyChanged; it is null while nobody is subscribed, which
        /// is why it is invoked with ?.
        /// </summary>
        private EventHandler documentDirtyChanged;

        private EventHandler<SpellCheckSettingsEventArgs> spellCheckSettingsChanged;

        public DocumentExportSettings()
        {
            // Runs first so every field, including SpellCheckSettings and its Changed
            // subscription, is set before any caller touches the object.
            SetDefaults();
        }

        public byte[] PfxFile
        {
            get
            {
                return fieldpfxFile;
            }
            set
            {
                fieldpfxFile = value;
            }
        }

        public string PfxFilePassword
        {
            get
            {
                return fieldpfxFilePassword;
            }
            set
            {
                fieldpfxFilePassword = value;
            }
        }

        public bool RequirePdfDocPassword
        {
            get
            {
                return fieldenforcePDFDocumentPassword;
            }
            set
            {
                fieldenforcePDFDocumentPassword = value;
            }
        }

        public string PdfDocPassword
        {
            get
            {
                return fieldpdfDocumentPassword;
            }
            set
            {
                fieldpdfDocumentPassword = value;
            }
        }

        public bool PdfA
        {
            get
            {
                return fieldpdfa;
            }
            set
            {
                fieldpdfa = value;
            }
        }

        public bool SpellCheckEnabled { get; set; }

        public bool LanguageDetectionEnabled
        {
            get
            {
                return this.languageDetectionEnabled;
            }
            set
            {
                this.languageDetectionEnabled = value;
            }
        }

        public bool HyphenationEnabled
        {
            get
            {
                return this.hyphenationEnabled;
            }
            set
            {
                this.hyphenationEnabled = value;
            }
        }

        public string Filename
        {
            get
            {
                return this.filename;
            }
            set
            {
                this.filename = value;
            }
        }

        public NorvoZo.Web.StreamType StreamType
        {
            get
            {
                return streamType;
            }
            set
            {
                streamType = value;
            }
        }

        public NorvoZo.CssSaveMode CssSaveMode
        {
            get
            {
                return cssSaveMode;
            }
            set
            {
                cssSaveMode = value;
            }
        }

        public SpellCheckSettings SpellCheckSettings
        {
            get
            {
                return spellCheckSettings;
            }
            // Only SetDefaults swaps the instance; callers change the existing one through its own
            // load methods.
            private set
            {
                spellCheckSettings = value;
            }
        }

        public bool DocumentDirty
        {
            get
            {
                return fieldIsDirty;
            }
            set
            {
                // Comparing before assigning means only a real flip raises the event: false to
                // true raises once, and a second true raises nothing.
                bool changed = fieldIsDirty != value;
                fieldIsDirty = value;

                if (changed)
                    OnDocumentDirtyChanged();
            }
        }

        public event EventHandler DocumentDirtyChanged
        {
            // Lock-free add: build the combined delegate from the value just read, and
            // CompareExchange installs it only if the field still holds that value; if another
            // thread changed it meanwhile, the loop retries with the newer value so no
            // subscription is lost.
            add
            {
                EventHandler handler = documentDirtyChanged;
                EventHandler csharpLambdaTemp;
                do
                {
                    csharpLambdaTemp = handler;
                    EventHandler value2 = (EventHandler)Delegate.Combine(csharpLambdaTemp, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref documentDirtyChanged, value2, csharpLambdaTemp);
                } while (handler != csharpLambdaTemp);
            }
            remove
            {
                // Same retry loop as add, with Delegate.Remove; removing a handler that was never
                // added leaves the list as it was.
                EventHandler handler = documentDirtyChanged;
                EventHandler csharpLambdaTemp2;
                do
                {
                    csharpLambdaTemp2 = handler;
                    EventHandler value2 = (EventHandler)Delegate.Remove(csharpLambdaTemp2, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref documentDirtyChanged, value2, csharpLambdaTemp2);
                } while (handler != csharpLambdaTemp2);
            }
        }

        public event EventHandler<SpellCheckSettingsEventArgs> SpellCheckSettingsChanged
        {
            add
            {
                // Same compare-exchange retry pattern as DocumentDirtyChanged, for the spell-check
                // event's delegate.
                EventHandler<SpellCheckSettingsEventArgs> handler = spellCheckSettingsChanged;
                EventHandler<SpellCheckSettingsEventArgs> csharpLambdaTemp;
                do
                {
                    csharpLambdaTemp = handler;
                    EventHandler<SpellCheckSettingsEventArgs> value2 = (EventHandler<SpellCheckSettingsEventArgs>)Delegate.Combine(csharpLambdaTemp, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref spellCheckSettingsChanged, value2, csharpLambdaTemp);
                } while (handler != csharpLambdaTemp);
            }
            remove
            {
                EventHandler<SpellCheckSettingsEventArgs> handler = spellCheckSettingsChanged;
                EventHandler<SpellCheckSettingsEventArgs> csharpLambdaTemp;
                do
                {
                    csharpLambdaTemp = handler;
                    EventHandler<SpellCheckSettingsEventArgs> value2 = (EventHandler<SpellCheckSettingsEventArgs>)Delegate.Remove(csharpLambdaTemp, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref spellCheckSettingsChanged, value2, csharpLambdaTemp);
                } while (handler != csharpLambdaTemp);
            }
        }

        public void LoadFromObteZo(NorvoZo.ServerVisualisation.TextViewGenerator textView)
        {
            // Resetting first means PFX data, passwords, filename, stream type and CSS mode return
            // to defaults, since the view supplies only the switches below. It can also raise
            // DocumentDirtyChanged if the document was dirty. The casts to ServerObteZo are not
            // guarded, so a view of another type throws to the caller.
            SetDefaults();

            // languages
            HyphenationEnabled = ((NorvoZo.ServerObteZo)textView).IsHyphenationEnabled;
            LanguageDetectionEnabled = ((NorvoZo.ServerObteZo)textView).IsLanguageDetectionEnabled;
            SpellCheckEnabled = ((NorvoZo.ServerObteZo)textView).IsSpellCheckingEnabled;

            // embedding
            PdfA = ((NorvoZo.ServerObteZo)textView).FontSettings.EmbeddableFontsOnly;

            // sc settings
            SpellCheckSettings.LoadFromChecker(new SpellChecker(((NorvoZo.ServerObteZo)textView).SpellChecker));
        }

        /// <summary>
        /// SetDefaults is not called, so anything not assigned here keeps its current value. Keys
        /// checked with ContainsKey are optional; cssSaveMode, reqPDFDocPwd, pdfDocPwd, pdfa,
        /// hyphEnabled, langDetectEnabled and spellCheckEnabled are read directly and must be
        /// present.
        /// </summary>
        public void LoadFromDictionary(Dictionary<string, object> data)
        {
            try
            {
                if (data.ContainsKey("pfxFilePassword"))
                    PfxFilePassword = (string)data["pfxFilePassword"];

                if (data.ContainsKey("pfxFile"))
                {
                    string base64String = (string)data["pfxFile"];
                    // FromBase64String throws FormatException on text that is not Base64, which
                    // ends the whole load through the catch below.
                    PfxFile = Convert.FromBase64String(base64String);
                }

                // A missing key throws KeyNotFoundException, and unboxing succeeds only when the
                // stored value is boxed as this enum or its underlying integer type. Assignments
                // before the failing one stay applied and later ones are skipped: a map without
                // "pdfa" keeps the new CSS mode, filename, stream type and PDF password values but
                // leaves PdfA, the language switches and spell-check options unchanged.
                CssSaveMode = (NorvoZo.CssSaveMode)data["cssSaveMode"];

                if (data.ContainsKey("filename"))
                    Filename = (string)data["filename"];

                if (data.ContainsKey("streamType"))
                    StreamType = (NorvoZo.Web.StreamType)data["streamType"];

                RequirePdfDocPassword = (bool)data["reqPDFDocPwd"];
                PdfDocPassword = (string)data["pdfDocPwd"];

                PdfA = (bool)data["pdfa"];

                // languages
                HyphenationEnabled = (bool)data["hyphEnabled"];
                LanguageDetectionEnabled = (bool)data["langDetectEnabled"];
                SpellCheckEnabled = (bool)data["spellCheckEnabled"];

                // spell check
                if (data.ContainsKey("spellChecking"))
                {
                    var sc = (Dictionary<string, object>)data["spellChecking"];
                    // This marks the spell-check options as pending if any differ, but writes
                    // nothing to a checker and raises no event yet.
                    SpellCheckSettings.LoadFromDictionary(sc);
                }
            }
            catch { }
        }

        public object ToTransferObject()
        {
            // The txsettings member snapshots the current values at call time, plus the dirty
            // flag; PfxFile is not among them. spellChecking holds a reference to the live
            // SpellCheckSettings, so later changes to that instance are visible through this
            // object.
            return new
            {
                txsettings = new
                {
                    pfxFilePassword = PfxFilePassword,
                    enforcePDFDocumentPassword = RequirePdfDocPassword,
                    pdfDocumentPassword = PdfDocPassword,
                    pdfa = PdfA,
                    spellCheckEnabled = SpellCheckEnabled,
                    langDetectEnabled = LanguageDetectionEnabled,
                    hyphEnabled = HyphenationEnabled,
                    isDirty = DocumentDirty,
                    cssSaveMode = CssSaveMode,
                    fromFilename = SpellChecker.SpellAssembly != null,
                    filename = Filename,
                    streamType = StreamType,
                    spellChecking = SpellCheckSettings,
                }
            };
        }

        void SetDefaults()
        {
            // Assignments go through the properties, so DocumentDirty = false raises
            // DocumentDirtyChanged when the document was dirty.
            PfxFile = new byte[] { };
            PfxFilePassword = "";
            RequirePdfDocPassword = false;
            PdfDocPassword = "";
            PdfA = false;
            Filename = "";
            StreamType = NorvoZo.Web.StreamType.InternalUnicodeFormat;
            SpellCheckEnabled = false;
            LanguageDetectionEnabled = false;
            HyphenationEnabled = false;
            DocumentDirty = false;

            // The raw number is cast to the enum; a C# enum cast does not check that the value is
            // a named member.
            CssSaveMode = (NorvoZo.CssSaveMode)32768;

            // A new instance and subscription are created on each call; an instance replaced
            // earlier keeps its own subscription to this object.
            SpellCheckSettings = new SpellCheckSettings();
            SpellCheckSettings.Changed += SpellCheckSettings_Changed;
        }

        private void SpellCheckSettings_Changed(object sender, EventArgs e)
        {
            // Events from senders that are not SpellCheckSettings are ignored; otherwise the
            // instance that raised Changed is the one forwarded.
            SpellCheckSettings sc = sender as SpellCheckSettings;

            if (sc == null)
                return;

            OnSpellCheckSettingsChanged(sc);
        }

        /// <summary>
        /// Protected virtual so a subclass can intercept the notification; the ?. skips the call
        /// when there are no subscribers.
        /// </summary>
        protected virtual void OnDocumentDirtyChanged()
        {
            documentDirtyChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// A new SpellCheckSettingsEventArgs is built for each raise, carrying the settings
        /// instance passed in.
        /// </summary>
        protected virtual void OnSpellCheckSettingsChanged(SpellCheckSettings sc)
        {
            spellCheckSettingsChanged?.Invoke(this, new SpellCheckSettingsEventArgs(sc));
        }
    }
}
