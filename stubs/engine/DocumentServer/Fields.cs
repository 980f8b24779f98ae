// Engine stand-in: the mail merge fields of the document server. Each is a view of an application
// field: its type name, and its parameters — the field's arguments followed by its switches, a
// switch ("\b") followed by its value.
using System;
using System.Collections.Generic;
using System.Linq;

namespace NorvoZo.DocumentServer.Fields
{
    /// <summary>How the text of a field is capitalized (the \* switch).</summary>
    public enum TextFormatOptions
    {
        None,
        Uppercase,
        Lowercase,
        FirstCapital,
        TitleCase
    }

    public abstract class FieldAdapter
    {
        protected FieldAdapter(ApplicationField applicationField, string typeName)
        {
            if (applicationField == null)
                applicationField = new ApplicationField(ApplicationFieldFormat.MSWord, typeName, string.Empty, new string[0]);
            else if (applicationField.TypeName != typeName)
                throw new ArgumentException(string.Format("The field is no {0} field.", typeName));
            ApplicationField = applicationField;
        }

        public ApplicationField ApplicationField { get; }

        public string TypeName => ApplicationField.TypeName;

        public string Text
        {
            get { return ApplicationField.Text; }
            set { ApplicationField.Text = value; }
        }

        public int Start => ApplicationField.Start;

        public int Length => ApplicationField.Length;

        private List<string> Parameters => (ApplicationField.Parameters ?? new string[0]).ToList();

        /// <summary>The argument at a position (before the first switch).</summary>
        protected string GetArgument(int index)
        {
            var arguments = Parameters.TakeWhile(p => !p.StartsWith("\\")).ToList();
            return index < arguments.Count ? arguments[index] : string.Empty;
        }

        protected void SetArgument(int index, string value)
        {
            var parameters = Parameters;
            int count = parameters.TakeWhile(p => !p.StartsWith("\\")).Count();
            while (count <= index)
                parameters.Insert(count++, string.Empty);
            parameters[index] = value ?? string.Empty;
            ApplicationField.Parameters = parameters.ToArray();
        }

        /// <summary>The value of a switch, null when the field does not have it.</summary>
        protected string GetSwitch(string name)
        {
            var parameters = Parameters;
            int i = parameters.IndexOf(name);
            return i < 0 ? null : i + 1 < parameters.Count && !parameters[i + 1].StartsWith("\\") ? parameters[i + 1] : string.Empty;
        }

        /// <summary>Sets a switch; null removes it, an empty string keeps it without a value.</summary>
        protected void SetSwitch(string name, string value)
        {
            var parameters = Parameters;
            int i = parameters.IndexOf(name);
            if (i >= 0)
                parameters.RemoveRange(i, i + 1 < parameters.Count && !parameters[i + 1].StartsWith("\\") ? 2 : 1);
            if (value != null)
            {
                parameters.Add(name);
                if (value.Length > 0)
                    parameters.Add(value);
            }
            ApplicationField.Parameters = parameters.ToArray();
        }

        protected TextFormatOptions TextFormatSwitch
        {
            get
            {
                TextFormatOptions format;
                return Enum.TryParse(GetSwitch("\\*"), true, out format) ? format : TextFormatOptions.None;
            }
            set { SetSwitch("\\*", value == TextFormatOptions.None ? null : value.ToString()); }
        }
    }

    /// <summary>A field of the mail merge (all fields here are).</summary>
    public abstract class MailMergeFieldAdapter : FieldAdapter
    {
        protected MailMergeFieldAdapter(ApplicationField applicationField, string typeName) : base(applicationField, typeName) { }
    }

    public class MergeField : MailMergeFieldAdapter
    {
        public MergeField() : this(null) { }

        public MergeField(ApplicationField applicationField) : base(applicationField, "MERGEFIELD") { }

        /// <summary>The name of the data column the field shows.</summary>
        public string Name
        {
            get { return GetArgument(0); }
            set { SetArgument(0, value); }
        }

        public string TextBefore { get { return GetSwitch("\\b"); } set { SetSwitch("\\b", value); } }
        public string TextAfter { get { return GetSwitch("\\f"); } set { SetSwitch("\\f", value); } }
        public string DateTimeFormat { get { return GetSwitch("\\@"); } set { SetSwitch("\\@", value); } }
        public string NumericFormat { get { return GetSwitch("\\#"); } set { SetSwitch("\\#", value); } }
        public TextFormatOptions TextFormat { get { return TextFormatSwitch; } set { TextFormatSwitch = value; } }
        public bool PreserveFormatting { get { return GetSwitch("\\m") != null; } set { SetSwitch("\\m", value ? string.Empty : null); } }
    }

    public class IfField : MailMergeFieldAdapter
    {
        public enum RelationalOperator
        {
            Equal,
            NotEqual,
            Less,
            Greater,
            LessOrEqual,
            GreaterOrEqual
        }

        private static readonly string[] s_operators = { "=", "<>", "<", ">", "<=", ">=" };

        public IfField() : this(null) { }

        public IfField(ApplicationField applicationField) : this(applicationField, "IF") { }

        protected IfField(ApplicationField applicationField, string typeName) : base(applicationField, typeName) { }

        public string Expression1 { get { return GetArgument(0); } set { SetArgument(0, value); } }

        public RelationalOperator Operator
        {
            get { return (RelationalOperator)Math.Max(0, Array.IndexOf(s_operators, GetArgument(1))); }
            set { SetArgument(1, s_operators[(int)value]); }
        }

        public string Expression2 { get { return GetArgument(2); } set { SetArgument(2, value); } }
        public string TrueText { get { return GetArgument(3); } set { SetArgument(3, value); } }
        public string FalseText { get { return GetArgument(4); } set { SetArgument(4, value); } }

        /// <summary>Whether the condition holds, compared as numbers when both sides are numbers.</summary>
        public bool FieldValue
        {
            get
            {
                double a, b;
                int c = double.TryParse(Expression1, out a) && double.TryParse(Expression2, out b)
                    ? a.CompareTo(b) : string.Compare(Expression1, Expression2, StringComparison.CurrentCulture);
                switch (Operator)
                {
                    case RelationalOperator.NotEqual: return c != 0;
                    case RelationalOperator.Less: return c < 0;
                    case RelationalOperator.Greater: return c > 0;
                    case RelationalOperator.LessOrEqual: return c <= 0;
                    case RelationalOperator.GreaterOrEqual: return c >= 0;
                }
                return c == 0;
            }
        }
    }

    /// <summary>Goes on to the next record when its condition holds.</summary>
    public class NextIfField : IfField
    {
        public NextIfField() : this(null) { }

        public NextIfField(ApplicationField applicationField) : base(applicationField, "NEXTIF") { }

        /// <summary>Whether the merge goes on to the next record.</summary>
        public bool Result => FieldValue;
    }

    /// <summary>Goes on to the next record.</summary>
    public class NextField : MailMergeFieldAdapter
    {
        public NextField() : this(null) { }

        public NextField(ApplicationField applicationField) : base(applicationField, "NEXT") { }
    }

    /// <summary>Shows the current date.</summary>
    public class DateField : MailMergeFieldAdapter
    {
        public DateField() : this(null) { }

        public DateField(ApplicationField applicationField) : base(applicationField, "DATE") { }

        /// <summary>The date's format; the field shows today's date in it.</summary>
        public string Format
        {
            get { return GetSwitch("\\@"); }
            set { SetSwitch("\\@", value); Text = DateTime.Now.ToString(value); }
        }

        public bool PreserveFormatting { get { return GetSwitch("\\m") != null; } set { SetSwitch("\\m", value ? string.Empty : null); } }
    }

    /// <summary>Includes the text of another document, or of a bookmark of it.</summary>
    public class IncludeText : MailMergeFieldAdapter
    {
        public IncludeText() : this(null) { }

        public IncludeText(ApplicationField applicationField) : base(applicationField, "INCLUDETEXT") { }

        public string Filename { get { return GetArgument(0); } set { SetArgument(0, value); } }
        public string Bookmark { get { return GetArgument(1); } set { SetArgument(1, value); } }
        public TextFormatOptions TextFormat { get { return TextFormatSwitch; } set { TextFormatSwitch = value; } }
        public bool PreserveFormatting { get { return GetSwitch("\\m") != null; } set { SetSwitch("\\m", value ? string.Empty : null); } }
    }
}
