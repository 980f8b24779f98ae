/*
 * Defines the helper types nested in EditorBridge. Small holders with lower-case property names
 * carry comment, reply and field-navigation event data. SimpleTextField turns a TextField into one
 * flat anonymous object and can rebuild a field from a string-keyed dictionary. Its fieldType
 * string is written in upper case, and those are the same spellings the loader matches.
 * FieldLookup resolves a hash code by searching merge fields first and context items second. The
 * remaining types are value holders for clipboard state, pending loads and text parts, plus static
 * tables of chart template groups, chart styling defaults and theme constants.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Reflection;
using System.Security;
using NorvoZo;
using NorvoZo.DocumentServer.Fields;
using NorvoZo.Web.Server.Process;
using NorvoZo.Web.Server.Process.Sidebars;
using ᜅ;


namespace App.Overlays
{
    internal partial class EditorBridge : global::NorvoZo.Web.Server.Process.CommandSender, IDisposable, System.ComponentModel.INotifyPropertyChanged
    {
        private partial class ConditionData
        {
            /// <summary>
            /// Copies only the three condition flags onto the target instruction and leaves the
            /// rest of its state as it was. A null target throws NullReferenceException at the
            /// first assignment.
            /// </summary>
            public void CopyTo(Instruction target)
            {
                target.IsInitialInstruction = this.IsInitialInstruction;
                target.IsElseInstructionEnabled = this.IsElseInstructionEnabled;
                target.IsFormFieldChangeInstruction = this.IsFormFieldChangeInstruction;
            }
        }

        /// <summary>
        /// Pairs a reply string with the integer hash code of the comment it answers. Neither value
        /// is checked, so null text and any int are stored as given.
        /// </summary>
        [Obfuscation(Exclude = true)]
        internal class CommentReplySentEventArgs
        {
            string replyValue;
            int repliedHashcodeValue;

            public string reply
            {
                get { return this.replyValue; }
                set { this.replyValue = value; }
            }

            public int repliedCommentHashcode
            {
                get { return this.repliedHashcodeValue; }
                set { this.repliedHashcodeValue = value; }
            }
        }

        /// <summary>
        /// Carries a single int hash code that identifies a comment. It stays 0 until the setter is
        /// called.
        /// </summary>
        [Obfuscation(Exclude = true)]
        internal class CommentEventArgs
        {
            int hashcodeValue;

            public int hashcode
            {
                get { return this.hashcodeValue; }
                set { this.hashcodeValue = value; }
            }
        }

        /// <summary>
        /// Resolves a hash code to a MergeField from two lists. Both lists must be assigned before
        /// FindField runs, because MergeFields is searched directly and Items is used as the
        /// fallback.
        /// </summary>
        internal class FieldLookup
        {
            private List<MergeField> mergeFields;
            private List<ᜅ.ContextItem> items;

            public List<MergeField> MergeFields
            {
                get
                {
                    return mergeFields;
                }
                set
                {
                    mergeFields = value;
                }
            }

            public List<ᜅ.ContextItem> Items
            {
                get
                {
                    return this.items;
                }
                set
                {
                    this.items = value;
                }
            }

            /// <summary>
            /// Each entry of MergeFields is cast to FieldAdapter and matched by the hash code of
            /// its ApplicationField, so every entry must be a FieldAdapter or the cast throws
            /// InvalidCastException. The first match wins: if two adapters' fields both hash to 42,
            /// the earlier one in the list is returned.
            /// </summary>
            public MergeField FindField(int hashcode)
            {
                var mergeField = MergeFields.FirstOrDefault(f => ((FieldAdapter)f).ApplicationField.GetHashCode() == hashcode);

                // Items is consulted only when no merge field matched, through the FindField call
                // on that list. Whatever that call yields is passed back as is.
                if (mergeField == null)
                    mergeField = Items.FindField(hashcode);

                return mergeField;
            }
        }

        /// <summary>
        /// Pairs a node type string with the hash code of the clicked node. The type string is
        /// stored without any validation.
        /// </summary>
        [Obfuscation(Exclude = true)]
        internal class FieldNavNodeClickedEventArgs
        {
            string nodeTypeValue;
            int hashcodeValue;

            public string nodeType
            {
                get { return this.nodeTypeValue; }
                set { this.nodeTypeValue = value; }
            }

            public int hashcode
            {
                get { return this.hashcodeValue; }
                set { this.hashcodeValue = value; }
            }
        }

        /// <summary>
        /// Value pair of two ints that is compared by value. The setters are private and only the
        /// constructor assigns them, so an instance cannot change after it is built.
        /// </summary>
        private class ClipboardState
        {
            private int firstValue;
            private int secondValue;

            public ClipboardState(int first, int second)
            {
                this.First = first;
                Second = second;
            }

            public int First
            {
                get
                {
                    return firstValue;
                }
                private set
                {
                    firstValue = value;
                }
            }

            public int Second
            {
                get
                {
                    return secondValue;
                }
                private set
                {
                    secondValue = value;
                }
            }

            /// <summary>
            /// The reference check runs first, which also makes two nulls equal. After it, a single
            /// null side gives false; otherwise both ints must match, so (3,7) equals (3,7) but not
            /// (3,8).
            /// </summary>
            public static bool Equality(ClipboardState a, ClipboardState b)
            {
                if (a == b)
                    return true;

                if (a == null || b == null)
                    return false;

                return a.First == b.First &&
                    a.Second == b.Second;
            }

            public static bool Inequality(ClipboardState a, ClipboardState b)
            {
                return !Equality(a, b);
            }

            /// <summary>
            /// The as-cast turns a null or non-ClipboardState argument into null. Equality then
            /// returns false for it instead of throwing.
            /// </summary>
            public override bool Equals(object obj)
            {
                var other = obj as ClipboardState;
                return Equality(this, other);
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }
        }

        /// <summary>
        /// Static arrays that group related chart template types into families such as columns,
        /// lines, pies and bars. The readonly modifier fixes only the array reference, so an
        /// element written by any caller changes that group for every other user.
        /// </summary>
        private sealed class ChartTemplateGroups
        {
            public static readonly ChartTemplateType[] ClusteredColumns = new ChartTemplateType[]
            {
                ChartTemplateType.ClusteredColumn,
                ChartTemplateType.StackedColumn,
                ChartTemplateType.StackedColumn100Percent,
                ChartTemplateType.ClusteredColumn3D,
                ChartTemplateType.StackedColumn3D,
                ChartTemplateType.StackedColumn100Percent3D,
                ChartTemplateType.Column3D
            };

            public static readonly ChartTemplateType[] Lines = new ChartTemplateType[]
            {
                ChartTemplateType.Line,
                ChartTemplateType.LineWithMarkers,
                ChartTemplateType.Line3D
            };

            /// <summary>
            /// Doughnut is grouped with the pie types here, so code that picks a family by
            /// membership treats it as a pie.
            /// </summary>
            public static readonly ChartTemplateType[] Pies = new ChartTemplateType[]
            {
                ChartTemplateType.Pie,
                ChartTemplateType.Pie3D,
                ChartTemplateType.Doughnut
            };

            public static readonly ChartTemplateType[] Bars = new ChartTemplateType[]
            {
                ChartTemplateType.ClusteredBar,
                ChartTemplateType.StackedBar,
                ChartTemplateType.StackedBar100Percent,
                ChartTemplateType.ClusteredBar3D,
                ChartTemplateType.StackedBar3D,
                ChartTemplateType.StackedBar100Percent3D
            };

            public static readonly ChartTemplateType[] Areas = new ChartTemplateType[]
            {
                ChartTemplateType.Area,
                ChartTemplateType.StackedArea,
                ChartTemplateType.StackedArea100Percent,
                ChartTemplateType.Area3D,
                ChartTemplateType.StackedArea3D,
                ChartTemplateType.StackedArea100Percent3D
            };

            /// <summary>
            /// Bubble and Bubble3D are listed with the scatter types, so a membership test places
            /// bubble charts in the scatter family.
            /// </summary>
            public static readonly ChartTemplateType[] Scatters = new ChartTemplateType[]
            {
                ChartTemplateType.Scatter,
                ChartTemplateType.ScatterWithSmoothLinesAndMarkers,
                ChartTemplateType.ScatterWithSmoothLines,
                ChartTemplateType.ScatterWithStraightLinesAndMarkers,
                ChartTemplateType.ScatterWithStraightLines,
                ChartTemplateType.Bubble,
                ChartTemplateType.Bubble3D
            };

            public static readonly ChartTemplateType[] Stocks = new ChartTemplateType[]
            {
                ChartTemplateType.HighLowClose,
                ChartTemplateType.OpenHighLowClose
            };

            public static readonly ChartTemplateType[] Radars = new ChartTemplateType[]
            {
                ChartTemplateType.Radar,
                ChartTemplateType.RadarWithMarkers,
                ChartTemplateType.FilledRadar
            };
        }

        /// <summary>
        /// Shared styling defaults for charts drawn with the Windows Forms charting library. Every
        /// font is built from the one FontFamily constant, so changing it moves all fonts together.
        /// The Font objects are static instances created once and shared, so disposing any of them
        /// breaks every other place that uses it.
        /// </summary>
        internal static class ChartDefaults
        {
            public const string FontFamily = "Segoe UI";
            /// <summary>
            /// Fully opaque light grey with ARGB components (255, 192, 192, 192).
            /// </summary>
            public static readonly Color MajorGridLineColor = Color.FromArgb(255, 0xc0, 0xc0, 0xc0);
            /// <summary>
            /// Derived rather than fixed: ControlPaint.Light lightens the major grid colour, so
            /// changing MajorGridLineColor also moves the minor lines. Static field initializers
            /// run in text order, so this field must stay below MajorGridLineColor, or it would
            /// read an empty Color.
            /// </summary>
            public static readonly Color MinorGridLineColor = System.Windows.Forms.ControlPaint.Light(MajorGridLineColor);
            public static readonly Font Font = new Font(FontFamily, 8.0f);
            public static readonly Size Size = new Size(450, 300);
            public static readonly System.Windows.Forms.DataVisualization.Charting.TextAntiAliasingQuality TextAntiAliasingQuality = System.Windows.Forms.DataVisualization.Charting.TextAntiAliasingQuality.Normal;
            public static readonly Font TitleFont = new Font(FontFamily, 14.0f);

            /// <summary>
            /// Chart area defaults: a transparent background and fonts of 10 and 9 points, smaller
            /// than the outer 14-point title font.
            /// </summary>
            public static class Area
            {
                public const int Perspective = 2;
                public static readonly Color BackColor = Color.Transparent;
                public static readonly Font TitleFont = new Font(FontFamily, 10f);
                public static readonly Font LabelFont = new Font(FontFamily, 9f);
            }

            /// <summary>
            /// Legend defaults: docked at the bottom edge and centred along it, with a 10-point
            /// font.
            /// </summary>
            public static class Legend
            {
                public const System.Windows.Forms.DataVisualization.Charting.Docking Docking = System.Windows.Forms.DataVisualization.Charting.Docking.Bottom;
                public const StringAlignment Alignment = StringAlignment.Center;
                public static readonly Font Font = new Font(FontFamily, 10f);
            }
        }

        /// <summary>
        /// Wraps a TextField or ApplicationField so its state can be read as flat properties or as
        /// one anonymous object, and so a field can be rebuilt from a string-keyed dictionary.
        /// Start and Length report overrides taken from that dictionary when present, and the
        /// wrapped field's values otherwise.
        /// </summary>
        [Obfuscation(Exclude = true)]
        internal class SimpleTextField
        {
            /// <summary>
            /// Numbering starts at 1, so both the default 0 and the -1 used by LoadFromDictionary
            /// lie outside the named values.
            /// </summary>
            public enum TextFieldType
            {
                TextField = 1,
                ApplicationField = 2
            }

            private TextField textField;
            /// <summary>
            /// Both overrides stay null unless LoadFromDictionary sets them. When set, Start and
            /// Length report these values instead of the wrapped field's own.
            /// </summary>
            private int? startOverride;
            private int? lengthOverride;
            private Frames.TextPartKind textPartType;
            private int textPartIndex;

            /// <summary>
            /// Rejects a null field up front, so every property that reads textField works for
            /// instances built this way. The text part index defaults to -1 when none is given.
            /// </summary>
            public SimpleTextField(TextField field, Frames.TextPartKind textPartType = Frames.TextPartKind.MainText, int textPartIndex = -1)
            {
                if (field == null)
                    throw new ArgumentNullException("field");

                textField = field;
                TextPartType = textPartType;
                TextPartIndex = textPartIndex;
            }

            /// <summary>
            /// All state comes from LoadFromDictionary. A missing key throws KeyNotFoundException,
            /// and a value of the wrong boxed type throws InvalidCastException.
            /// </summary>
            public SimpleTextField(Dictionary<string, object> dict)
            {
                LoadFromDictionary(dict);
            }

            public string Name
            {
                get
                {
                    return textField.Name;
                }
            }

            public string Text
            {
                get
                {
                    return textField.Text;
                }
            }

            /// <summary>
            /// Null for a plain TextField, because the as-cast yields null and the null-conditional
            /// access stops there.
            /// </summary>
            public string TypeName
            {
                get
                {
                    return (textField as ApplicationField)?.TypeName;
                }
            }

            /// <summary>
            /// Decided by the runtime type of the wrapped field, so an ApplicationField or any
            /// subclass of it reports ApplicationField.
            /// </summary>
            public TextFieldType FieldType
            {
                get
                {
                    return (textField as ApplicationField) == null ? TextFieldType.TextField : TextFieldType.ApplicationField;
                }
            }

            public int ID
            {
                get
                {
                    return textField.ID;
                }
            }

            /// <summary>
            /// The override wins whenever it has been set, even to 0. For example, an override of 0
            /// hides a field Start of 12.
            /// </summary>
            public int Start
            {
                get
                {
                    return this.startOverride ?? textField.Start;
                }
            }

            public int Length
            {
                get
                {
                    return this.lengthOverride ?? textField.Length;
                }
            }

            public bool Deleteable
            {
                get
                {
                    return textField.Deleteable;
                }
            }

            public bool Editable
            {
                get
                {
                    return textField.Editable;
                }
            }

            public bool IsSpellCheckingEnabled
            {
                get
                {
                    return textField.IsSpellCheckingEnabled;
                }
            }

            /// <summary>
            /// True only for HighlightMode.Always or HighlightMode.Activated; every other mode
            /// gives false.
            /// </summary>
            public bool ShowActivated
            {
                get
                {
                    return (textField.HighlightMode == HighlightMode.Always || textField.HighlightMode == HighlightMode.Activated);
                }
            }

            public bool DoubledInputPosition
            {
                get
                {
                    return textField.DoubledInputPosition;
                }
            }

            public Frames.TextPartKind TextPartType
            {
                get
                {
                    return this.textPartType;
                }
                set
                {
                    this.textPartType = value;
                }
            }

            public int TextPartIndex
            {
                get
                {
                    return this.textPartIndex;
                }
                set
                {
                    this.textPartIndex = value;
                }
            }

            /// <summary>
            /// A plain text field yields a new empty array rather than null. For an application
            /// field, whatever ApplicationField.Parameters returns is passed on.
            /// </summary>
            public string[] Parameters
            {
                get
                {
                    if (FieldType == TextFieldType.ApplicationField)
                        return ((ApplicationField)textField).Parameters;
                    return new string[0];
                }
            }

            /// <summary>
            /// Builds a fresh anonymous object for callers that read members by name. Start and
            /// Length respect the overrides, and the field type is upper-cased, so TextField
            /// becomes "TEXTFIELD" and ApplicationField becomes "APPLICATIONFIELD". Each of the
            /// four bound values is passed through EditorBridge.TwipsToPixels with 100 as the
            /// second argument.
            /// </summary>
            public object GetValues()
            {
                // Bounds is read once and the same value is reused for all four location and size
                // entries.
                var bounds = textField.Bounds;

                return new
                {
                    name = Name,
                    text = Text,
                    typeName = TypeName,
                    start = Start,
                    length = Length,
                    id = ID,
                    parameters = Parameters,
                    fieldType = FieldType.ToString().ToUpper(),
                    bounds = new
                    {
                        location = new
                        {
                            x = EditorBridge.TwipsToPixels(bounds.X, 100),
                            y = EditorBridge.TwipsToPixels(bounds.Y, 100)
                        },
                        size = new
                        {
                            width = EditorBridge.TwipsToPixels(bounds.Width, 100),
                            height = EditorBridge.TwipsToPixels(bounds.Height, 100)
                        }
                    },
                    containsInputPosition = textField.ContainsInputPosition,
                    deleteable = textField.Deleteable,
                    doubledInputPosition = textField.DoubledInputPosition,
                    editable = textField.Editable,
                    showActivated = (textField.HighlightMode == HighlightMode.Always || textField.HighlightMode == HighlightMode.Activated),
                    isSpellCheckingEnabled = textField.IsSpellCheckingEnabled,
                    textPart = new
                    {
                        type = TextPartType,
                        index = TextPartIndex
                    }
                };
            }

            /// <summary>
            /// Reads every key unconditionally, so a dictionary missing any one of them throws
            /// before any field is built. Name and text are read from fieldName and fieldText,
            /// while GetValues writes them under name and text.
            /// </summary>
            private void LoadFromDictionary(Dictionary<string, object> dict)
            {
                var name = (string)dict["fieldName"];
                var text = (string)dict["fieldText"];

                // -1 matches no enum member. A fieldType string other than the two accepted
                // spellings therefore falls through both switches, leaves textField unassigned and
                // skips the property assignments below.
                var fieldType = (TextFieldType)(-1);

                // Matching is exact and case-sensitive, so "TextField" or "textfield" matches
                // neither case.
                switch ((string)dict["fieldType"])
                {
                    case "APPLICATIONFIELD":
                        fieldType = TextFieldType.ApplicationField;
                        break;

                    case "TEXTFIELD":
                        fieldType = TextFieldType.TextField;
                        break;
                }

                var typeName = (string)dict["typeName"];

                // Both overrides are always set here, so an instance built from a dictionary
                // reports these Start and Length values and never the new field's own. The (int)
                // unbox needs a boxed int; a boxed long or double throws.
                this.startOverride = new int?((int)dict["start"]);
                this.lengthOverride = new int?((int)dict["length"]);

                int id = (int)dict["id"];

                // A null parameters entry gives an empty array. Otherwise the entry must be an
                // object array whose items are all strings, so {"a","b"} becomes a string[] of "a"
                // and "b", and any non-string item throws during ToArray.
                var parameters = dict["parameters"] != null ? ((object[])dict["parameters"]).Cast<string>().ToArray() : new string[0];

                bool deleteable = (bool)dict["deleteable"];
                bool doubledInputPos = (bool)dict["doubledInputPosition"];
                bool editable = (bool)dict["editable"];
                bool showActivated = (bool)dict["showActivated"];
                bool isSpellCheckingEnabled = (bool)dict["isSpellCheckingEnabled"];

                // The text part comes from a nested dictionary with its own type and index keys,
                // the same shape GetValues writes under textPart.
                var textPart = (Dictionary<string, object>)dict["textPart"];

                TextPartType = (Frames.TextPartKind)textPart["type"];
                TextPartIndex = (int)textPart["index"];

                switch (fieldType)
                {
                    case TextFieldType.TextField:
                        textField = new TextField(text);
                        break;

                    case TextFieldType.ApplicationField:
                        // Application fields are created with a fixed format value plus the
                        // dictionary's typeName, text and parameters. Plain text fields use only
                        // the text, so typeName and parameters are ignored for them.
                        textField = new ApplicationField((ApplicationFieldFormat)7, typeName, text, parameters);
                        break;
                }

                // Skips the flag assignments when the field type was not recognised and no field
                // was created.
                if (textField != null)
                {
                    textField.Name = name;
                    textField.ID = id;
                    textField.Deleteable = deleteable;
                    textField.DoubledInputPosition = doubledInputPos;
                    textField.Editable = editable;
                    // Only two modes come back from a dictionary: true becomes Always and false
                    // becomes Never. A field in Activated mode that is written with GetValues and
                    // read back therefore returns as Always.
                    textField.HighlightMode = showActivated ? HighlightMode.Always : HighlightMode.Never;
                    textField.IsSpellCheckingEnabled = isSpellCheckingEnabled;
                }
            }
        }

        /// <summary>
        /// Mutable pair of a text part kind and an index. An unset index is 0, unlike
        /// SimpleTextField, whose constructor defaults it to -1.
        /// </summary>
        [Obfuscation(Exclude = true)]
        internal class TextPartInfo
        {
            private Frames.TextPartKind partType;
            private int partIndex;

            public Frames.TextPartKind TextPartType
            {
                get
                {
                    return this.partType;
                }
                set
                {
                    this.partType = value;
                }
            }

            public int TextPartIndex
            {
                get
                {
                    return this.partIndex;
                }
                set
                {
                    this.partIndex = value;
                }
            }
        }

        /// <summary>
        /// Holds a stream type, raw bytes and a file name, set once in the constructor through
        /// private setters. The byte array is stored by reference, so later changes the caller
        /// makes to it show through Data.
        /// </summary>
        private class PendingLoad
        {
            private NorvoZo.Web.StreamType streamType;
            private byte[] data;
            private string fileName;

            public PendingLoad(NorvoZo.Web.StreamType streamType, byte[] data, string fileName)
            {
                StreamType = streamType;
                Data = data;
                FileName = fileName;
            }

            public NorvoZo.Web.StreamType StreamType
            {
                get
                {
                    return streamType;
                }
                private set
                {
                    streamType = value;
                }
            }

            public byte[] Data
            {
                get
                {
                    return this.data;
                }
                private set
                {
                    this.data = value;
                }
            }

            public string FileName
            {
                get
                {
                    return this.fileName;
                }
                private set
                {
                    this.fileName = value;
                }
            }
        }

        /// <summary>
        /// Pairs a name with a description of any type. Both properties are settable and unchecked,
        /// and the description is kept as an object reference.
        /// </summary>
        [Obfuscation(Exclude = true)]
        internal class CSharpTypeDescription
        {
            string name;
            object description;

            public CSharpTypeDescription(string name, object description)
            {
                Name = name;
                Description = description;
            }

            public string Name
            {
                get
                {
                    return this.name;
                }
                set
                {
                    this.name = value;
                }
            }

            public object Description
            {
                get
                {
                    return this.description;
                }
                set
                {
                    this.description = value;
                }
            }
        }

        /// <summary>
        /// Pairs a SimpleColor with a boolean isAuto flag, which is false until set.
        /// </summary>
        [Obfuscation(Exclude = true)]
        class JsonColorInfo
        {
            SimpleColor colorValue;
            bool autoFlag;

            public SimpleColor color
            {
                get { return this.colorValue; }
                set { this.colorValue = value; }
            }

            public bool isAuto
            {
                get { return this.autoFlag; }
                set { this.autoFlag = value; }
            }
        }

        /// <summary>
        /// Theme constants. FontFamilyStack is a CSS-style font-family list that quotes the names
        /// containing spaces and ends with the generic sans-serif fallback.
        /// </summary>
        private sealed class ThemeConstants
        {
            public const string FontFamilyStack = @"""Segoe UI"", ""Segoe UI Web"", Arial, Helvetica, Verdana, sans-serif";
            /// <summary>
            /// Black with an alpha of 96 out of 255, about 38 percent opacity.
            /// </summary>
            public static readonly Color ShadowColor = Color.FromArgb(96,
                0,
                0,
                0);

            public const int IconSize = 16;

            public const int RibbonHeight = 36;
        }

        /// <summary>
        /// Describes a text part by kind, index, section number and header/footer type. All four
        /// are fixed by the constructor through private setters and cannot change afterwards.
        /// </summary>
        [Obfuscation(Exclude = true)]
        internal class SimpleTextPart
        {
            Frames.TextPartKind partType;

            int partIndex;

            int section;

            HeaderFooterType headerFooterKind;

            public SimpleTextPart(Frames.TextPartKind type, int index, int section, HeaderFooterType hdrFtrType)
            {
                Type = type;
                Index = index;
                Section = section;
                HeaderFooterType = hdrFtrType;
            }

            public Frames.TextPartKind Type
            {
                get
                {
                    return partType;
                }
                private set
                {
                    partType = value;
                }
            }

            public int Index
            {
                get
                {
                    return partIndex;
                }
                private set
                {
                    partIndex = value;
                }
            }

            public int Section
            {
                get { return this.section; }
                private set { this.section = value; }
            }

            public HeaderFooterType HeaderFooterType
            {
                get { return this.headerFooterKind; }
                private set { this.headerFooterKind = value; }
            }
        }
    }
}
