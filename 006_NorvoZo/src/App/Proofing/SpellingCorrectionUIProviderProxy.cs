/*
 * Gives typed access to a spelling-correction UI provider object from the spell assembly, which is
 * reached only through reflection. Each outer property reads one handler object from the provider
 * and wraps it in the matching nested proxy. Each nested proxy class has its own static cache of
 * the handler type's properties and methods. Reads unbox or cast the reflected values, and
 * commands forward through MethodInfo.Invoke. Dictionary values are turned into DictionaryProxy
 * objects, and the state manager's values are cast straight to the application's own types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using NorvoZo;
using NorvoZo.Web.Server.Process.ProxyClasses;
using NorvoZo.Web.Server.Process.ProxyClasses.TXSpell;

namespace App.Proofing
{
    class SpellingCorrectionUIProviderProxy: ProxyClass
    {
        static readonly Type s_typeSpellingCorrectionUIProvider;

        static readonly PropertyInfo s_piCorrectionHandling;
        static readonly PropertyInfo s_piPreviewHandling;
        static readonly PropertyInfo s_piStateManaging;
        static readonly PropertyInfo s_piSuggestionDictionariesHandling;
        static readonly PropertyInfo s_piSuggestionsHandling;

        static SpellingCorrectionUIProviderProxy()
        {
            Assembly _asm = SpellChecker.SpellAssembly;
            // When the spell assembly is absent, every PropertyInfo stays null, and the handler
            // properties below fail on their first read.
            if (_asm == null) return;

            s_typeSpellingCorrectionUIProvider = _asm.GetType("NorvoZo.Proofing.SpellingCorrectionUIProvider");

            // GetProperty returns null for a name the wrapped type does not have. The matching
            // property below then fails on first use rather than here.
            s_piCorrectionHandling = s_typeSpellingCorrectionUIProvider.GetProperty("CorrectionHandling");
            s_piPreviewHandling = s_typeSpellingCorrectionUIProvider.GetProperty("PreviewHandling");
            s_piStateManaging = s_typeSpellingCorrectionUIProvider.GetProperty("StateManaging");
            s_piSuggestionDictionariesHandling = s_typeSpellingCorrectionUIProvider.GetProperty("SuggestionDictionariesHandling");
            s_piSuggestionsHandling = s_typeSpellingCorrectionUIProvider.GetProperty("SuggestionsHandling");

        }

        public SpellingCorrectionUIProviderProxy(object p_oSpellingCorrectionUIProvider) : base(p_oSpellingCorrectionUIProvider) { }

        /// <summary>
        /// Each read fetches the handler object again and wraps it in a new proxy, so two reads
        /// give two distinct proxy objects.
        /// </summary>
        public CorrectionHandlerProxy CorrectionHandling => new CorrectionHandlerProxy(s_piCorrectionHandling.GetValue(Instance));
        public PreviewHandlerProxy PreviewHandling => new PreviewHandlerProxy(s_piPreviewHandling.GetValue(Instance));

        public StateManagerProxy StateManaging=> new StateManagerProxy(s_piStateManaging.GetValue(Instance));
        public SuggestionsHandlerProxy SuggestionsHandling => new SuggestionsHandlerProxy(s_piSuggestionsHandling.GetValue(Instance));
        public SuggestionDictionariesHandlerProxy SuggestionDictionariesHandling => new SuggestionDictionariesHandlerProxy(s_piSuggestionDictionariesHandling.GetValue(Instance));

        /// <summary>
        /// Forwards the correction commands and their enabled flags to the wrapped correction
        /// handler. A null argument array on Invoke means the wrapped method takes no parameters.
        /// </summary>
        internal class CorrectionHandlerProxy : ProxyClass
        {
            static readonly Type s_typeCorrectionHandler;

            static readonly PropertyInfo s_piIsIgnoreEnabled;
            static readonly PropertyInfo s_piIsUndoEditEnabled;
            static readonly PropertyInfo s_piIsIgnoreAllEnabled;
            static readonly PropertyInfo s_piIsDeleteEnabled;
            static readonly PropertyInfo s_piIsAddToDictionaryEnabled;
            static readonly PropertyInfo s_piIsChangeAllEnabled;
            static readonly PropertyInfo s_piIsChangeEnabled;

            // public void Ignore()
            static readonly MethodInfo s_miIgnore;
            // public void IgnoreAll()
            static readonly MethodInfo s_miIgnoreAll;
            // public void AddToDictionary()
            static readonly MethodInfo s_miAddToDictionary;
            // public bool CheckCorrectedWord(string wordStrng, out string unformattedWord)
            static readonly MethodInfo s_miCheckCorrectedWord;
            // public void Change(string correctionStrng)
            static readonly MethodInfo s_miChange;
            // public void ChangeAll(string correctionStrng)
            static readonly MethodInfo s_miChangeAll;
            // public void Delete()
            static readonly MethodInfo s_miDelete;



            /// <summary>
            /// Each nested proxy fills its own static reflection cache the first time that proxy
            /// type is used, independently of the outer class.
            /// </summary>
            static CorrectionHandlerProxy()
            {
                Assembly _asm = SpellChecker.SpellAssembly;
                if (_asm == null) return;

                // The plus sign is the reflection syntax for a nested type, so this resolves
                // CorrectionHandler declared inside SpellingCorrectionUIProvider. The other nested
                // proxies use the same form.
                s_typeCorrectionHandler = _asm.GetType("NorvoZo.Proofing.SpellingCorrectionUIProvider+CorrectionHandler");

                // properties
                s_piIsAddToDictionaryEnabled = s_typeCorrectionHandler.GetProperty("IsAddToDictionaryEnabled"); // (bool)
                s_piIsChangeAllEnabled = s_typeCorrectionHandler.GetProperty("IsChangeAllEnabled"); // (bool)
                s_piIsChangeEnabled = s_typeCorrectionHandler.GetProperty("IsChangeEnabled"); // (bool)
                s_piIsDeleteEnabled = s_typeCorrectionHandler.GetProperty("IsDeleteEnabled"); // (bool)
                s_piIsIgnoreAllEnabled = s_typeCorrectionHandler.GetProperty("IsIgnoreAllEnabled"); // (bool)
                s_piIsIgnoreEnabled = s_typeCorrectionHandler.GetProperty("IsIgnoreEnabled"); // (bool)
                s_piIsUndoEditEnabled = s_typeCorrectionHandler.GetProperty("IsUndoEditEnabled"); // (bool)


                // functions
                s_miAddToDictionary = s_typeCorrectionHandler.GetMethod("AddToDictionary");
                s_miChange = s_typeCorrectionHandler.GetMethod("Change"); // string correctionStrng
                s_miChangeAll = s_typeCorrectionHandler.GetMethod("ChangeAll"); // string correctionStrng
                s_miCheckCorrectedWord = s_typeCorrectionHandler.GetMethod("CheckCorrectedWord"); // string wordStrng, out string unformattedWord
                s_miDelete = s_typeCorrectionHandler.GetMethod("Delete");
                s_miIgnore = s_typeCorrectionHandler.GetMethod("Ignore");
                s_miIgnoreAll = s_typeCorrectionHandler.GetMethod("IgnoreAll");
                
            }

            public CorrectionHandlerProxy(object p_obj) : base(p_obj) { }


            /// <summary>
            /// Each flag is fetched again on every access rather than cached, so it follows the
            /// handler's current state.
            /// </summary>
            public bool IsIgnoreEnabled => (bool)s_piIsIgnoreEnabled.GetValue(Instance);
            public bool IsUndoEditEnabled => (bool)s_piIsUndoEditEnabled.GetValue(Instance);
            public bool IsIgnoreAllEnabled => (bool)s_piIsIgnoreAllEnabled.GetValue(Instance);

            public bool IsAddToDictionaryEnabled => (bool)s_piIsAddToDictionaryEnabled.GetValue(Instance);
            public bool IsDeleteEnabled => (bool)s_piIsDeleteEnabled.GetValue(Instance);
            public bool IsChangeEnabled => (bool)s_piIsChangeEnabled.GetValue(Instance);
            public bool IsChangeAllEnabled => (bool)s_piIsChangeAllEnabled.GetValue(Instance);

            /// <summary>
            /// public void Ignore()
            /// </summary>
            public void Ignore() => s_miIgnore.Invoke(Instance, null);

            /// <summary>
            /// public void IgnoreAll()
            /// </summary>
            public void IgnoreAll() => s_miIgnoreAll.Invoke(Instance, null);

            /// <summary>
            /// public void AddToDictionary()
            /// </summary>
            public void AddToDictionary() => s_miAddToDictionary.Invoke(Instance, null);

            /// <summary>
            /// public bool CheckCorrectedWord(string wordStrng, out string unformattedWord)
            /// </summary>
            public bool CheckCorrectedWord(string p_sWordStrng, out string p_sUnformattedWord)
            {
                // Reflection returns out parameters by writing them into the argument array. Slot
                // 1 therefore starts as null and is read back only after Invoke has run.
                object[] _args = new object[] { p_sWordStrng, null };
                bool _bResult = (bool)s_miCheckCorrectedWord.Invoke(Instance, _args);
                // The cast passes null through, so a null written back by the wrapped method
                // reaches the caller as null.
                p_sUnformattedWord = (string)_args[1];
                return _bResult;
            }
            public void Change(string p_sCorrectionStrng) => s_miChange.Invoke(Instance, new object[] { p_sCorrectionStrng });

            /// <summary>
            /// public void Delete()
            /// </summary>
            public void Delete() => s_miDelete.Invoke(Instance, null);

            public void ChangeAll(string p_sCorrectionStrng) => s_miChangeAll.Invoke(Instance, new object[] { p_sCorrectionStrng });
        }

        /// <summary>
        /// Exposes the wrapped preview handler's sentence bounds and whether they are enabled. Both
        /// are read on each access and cast directly to int[] and bool.
        /// </summary>
        internal class PreviewHandlerProxy : ProxyClass
        {
            static readonly Type s_typePreviewHandler;

            static readonly PropertyInfo s_piPreviewSentenceBounds;
            static readonly PropertyInfo s_piIsPreviewSentenceBoundsEnabled;

            static PreviewHandlerProxy()
            {
                Assembly _asm = SpellChecker.SpellAssembly;
                if (_asm == null) return;

                s_typePreviewHandler = _asm.GetType("NorvoZo.Proofing.SpellingCorrectionUIProvider+PreviewHandler");

                s_piIsPreviewSentenceBoundsEnabled = s_typePreviewHandler.GetProperty("IsPreviewSentenceBoundsEnabled");
                s_piPreviewSentenceBounds = s_typePreviewHandler.GetProperty("PreviewSentenceBounds");
            }

            public PreviewHandlerProxy(object p_obj) : base(p_obj) { }

            public int[] PreviewSentenceBounds => (int[])s_piPreviewSentenceBounds.GetValue(Instance);
            public bool IsPreviewSentenceBoundsEnabled => (bool)s_piIsPreviewSentenceBoundsEnabled.GetValue(Instance);
        }

        /// <summary>
        /// Reads and drives the wrapped state manager. Mode, the current word and the current
        /// formatted text are cast straight to application types with no proxy around them, and
        /// SetCurrent and Cancel are forwarded.
        /// </summary>
        internal class StateManagerProxy : ProxyClass
        {
            static readonly Type s_typeStateManager;

            static readonly PropertyInfo s_piCurrentIFormattedText;
            static readonly PropertyInfo s_piCurrentWordToCorrect;
            static readonly PropertyInfo s_piIsWordToCorrectEditing;
            static readonly PropertyInfo s_piMode;

            static readonly MethodInfo s_miSetCurrent;
            static readonly MethodInfo s_miCancel;

            static StateManagerProxy()
            {
                Assembly _asm = SpellChecker.SpellAssembly;
                if (_asm == null) return;

                s_typeStateManager = _asm.GetType("NorvoZo.Proofing.SpellingCorrectionUIProvider+StateManager");

                s_piCurrentIFormattedText = s_typeStateManager.GetProperty("CurrentIFormattedText");
                s_piCurrentWordToCorrect = s_typeStateManager.GetProperty("CurrentWordToCorrect");
                s_piIsWordToCorrectEditing = s_typeStateManager.GetProperty("IsWordToCorrectEditing");
                s_piMode = s_typeStateManager.GetProperty("Mode");


                s_miCancel = s_typeStateManager.GetMethod("Cancel");
                // Passing the parameter types selects the SetCurrent overload that takes exactly
                // one object parameter. A lookup by name alone throws AmbiguousMatchException when
                // more than one SetCurrent overload exists.
                s_miSetCurrent = s_typeStateManager.GetMethod("SetCurrent", new Type[] { typeof(object) });
            }

            public StateManagerProxy(object p_obj) : base(p_obj) { }

            public SpellChecker.SpellOperation Mode => (SpellChecker.SpellOperation)s_piMode.GetValue(Instance);

            public MisspelledWord CurrentWordToCorrect => (MisspelledWord)s_piCurrentWordToCorrect.GetValue(Instance);
            public IFormattedText CurrentIFormattedText => (IFormattedText)s_piCurrentIFormattedText.GetValue(Instance);
            /// <summary>
            /// The setter writes through reflection, so changing the flag here changes it on the
            /// wrapped state manager itself.
            /// </summary>
            public bool IsWordToCorrectEditing { get => (bool)s_piIsWordToCorrectEditing.GetValue(Instance); set => s_piIsWordToCorrectEditing.SetValue(Instance, value); }

            /// <summary>
            /// Nothing is unwrapped here: the object the caller passes is exactly what the wrapped
            /// SetCurrent receives.
            /// </summary>
            public void SetCurrent(object p_oSwi) => s_miSetCurrent.Invoke(Instance, new object[] { p_oSwi });

            public void Cancel() => s_miCancel.Invoke(Instance, null);

        }

        /// <summary>
        /// Converts between the wrapped handler's dictionary collections and arrays of
        /// DictionaryProxy, in both directions.
        /// </summary>
        internal class SuggestionDictionariesHandlerProxy : ProxyClass
        {
            static readonly Type s_typeSuggestionDictionariesHandler;


            static readonly PropertyInfo s_piIsSuggestionDictionariesEnabled;
            static readonly PropertyInfo s_piSelectedSuggestionDictionaries;
            static readonly PropertyInfo s_piSuggestionDictionaries;

            static SuggestionDictionariesHandlerProxy()
            {
                Assembly _asm = SpellChecker.SpellAssembly;
                if (_asm == null) return;

                s_typeSuggestionDictionariesHandler = _asm.GetType("NorvoZo.Proofing.SpellingCorrectionUIProvider+SuggestionDictionariesHandler");

                s_piIsSuggestionDictionariesEnabled = s_typeSuggestionDictionariesHandler.GetProperty("IsSuggestionDictionariesEnabled");
                s_piSelectedSuggestionDictionaries = s_typeSuggestionDictionariesHandler.GetProperty("SelectedSuggestionDictionaries");
                s_piSuggestionDictionaries = s_typeSuggestionDictionariesHandler.GetProperty("SuggestionDictionaries");

            }

            public SuggestionDictionariesHandlerProxy(object p_obj) : base(p_obj) { }

            /// <summary>
            /// The cast to IEnumerable&lt;object&gt; accepts any sequence of reference-type
            /// elements through covariance. Each element goes through CreateProxyFrom, so an
            /// element of an unrecognized dictionary type becomes a null entry rather than being
            /// dropped. For example, two known dictionaries plus one other kind give a
            /// three-element array containing one null.
            /// </summary>
            public DictionaryProxy[] SuggestionDictionaries
                => ((IEnumerable<object>)s_piSuggestionDictionaries.GetValue(Instance)).Select(o => DictionaryProxy.CreateProxyFrom(o)).ToArray();

            public DictionaryProxy[] SelectedSuggestionDictionaries
            {
                get
                    => ((IEnumerable<object>)s_piSelectedSuggestionDictionaries.GetValue(Instance)).Select(o => DictionaryProxy.CreateProxyFrom(o)).ToArray();
                set
                {
                    if (value == null)
                    {
                        // A null array is passed through unchanged to the wrapped setter.
                        s_piSelectedSuggestionDictionaries.SetValue(Instance, null);
                    }
                    else
                    {

                        // The array is created with WrappedType as its element type, so the
                        // wrapped setter receives an array of the wrapped Dictionary type rather
                        // than object[]. For example, two proxies give a Dictionary array of
                        // length 2 that holds their Instance objects. Every element of value must
                        // be non-null, and SetValue throws if an Instance is not assignable to
                        // WrappedType.
                        Array _arr = Array.CreateInstance(DictionaryProxy.WrappedType, value.Length);
                        for (int i = 0; i < value.Length; i++)
                        {
                            _arr.SetValue(value[i].Instance, i);
                        }
                        s_piSelectedSuggestionDictionaries.SetValue(Instance, _arr);
                    }
                }
            }

            public bool IsSuggestionDictionariesEnabled => (bool)s_piIsSuggestionDictionariesEnabled.GetValue(Instance);
        }

        /// <summary>
        /// Suggestions come back unwrapped: the cast to object[] hands out the wrapped element
        /// objects themselves, with no proxy around them.
        /// </summary>
        internal class SuggestionsHandlerProxy : ProxyClass
        {
            static readonly Type s_typeSuggestionsHandler;

            static readonly PropertyInfo s_piSuggestions;

            static SuggestionsHandlerProxy()
            {
                Assembly _asm = SpellChecker.SpellAssembly;
                if (_asm == null) return;

                s_typeSuggestionsHandler = _asm.GetType("NorvoZo.Proofing.SpellingCorrectionUIProvider+SuggestionsHandler");

                s_piSuggestions = s_typeSuggestionsHandler.GetProperty("Suggestions");
            }

            public SuggestionsHandlerProxy(object p_obj) : base(p_obj) { }

            public object[] Suggestions => (object[])s_piSuggestions.GetValue(Instance);
        }

    }
}
