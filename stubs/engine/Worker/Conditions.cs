// Engine stand-in: conditional instructions of form fields: conditions on field values and the
// instructions they trigger. The stand-in keeps what is added and runs no instruction, so every
// field's value counts as valid.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace NorvoZo
{
    /// <summary>
    /// A condition on the value of a form field.
    /// </summary>
    public class Condition
    {
        public enum LogicalConnectives
        {
            And = 0,
            Or = 1
        }

        public enum ComparisonOperators
        {
            Equals = 0,
            DoesNotEqual = 1,
            IsLessThan = 2,
            IsLessThanOrEqual = 3,
            IsGreaterThan = 4,
            IsGreaterThanOrEqual = 5,
            Contains = 6,
            DoesNotContain = 7,
            StartsWith = 8,
            EndsWith = 9,
            Matches = 10,
            DoesNotMatch = 11,
            IsEmpty = 12,
            IsNotEmpty = 13
        }

        public enum ComparisonValueTypes
        {
            String = 0,
            StringIgnoreCase = 1,
            RegularExpression = 2,
            AListItem = 3,
            SelectionContains = 4,
            Bool = 5,
            Date = 6,
            Day = 7,
            Month = 8,
            Year = 9,
            WeekDay = 10,
            IsEmpty = 11
        }

        [Flags]
        public enum TextComparisonFlags
        {
            Default = 0,
            IgnoreCase = 1,
            RegularExpression = 2
        }

        [Flags]
        public enum ItemComparisonFlags
        {
            Default = 0,
            ContainsSelection = 1
        }

        public enum Month
        {
            January = 1, February, March, April, May, June, July, August, September, October, November, December
        }

        private Condition(FormField formField, ComparisonOperators comparisonOperator, object comparisonValue, ComparisonValueTypes valueType)
        {
            FormField = formField;
            ComparisonOperator = comparisonOperator;
            ComparisonValue = comparisonValue;
            ComparisonValueType = comparisonValue == null ? ComparisonValueTypes.IsEmpty : valueType;
        }

        public Condition(CheckFormField formField, bool isChecked)
            : this(formField, ComparisonOperators.Equals, isChecked, ComparisonValueTypes.Bool) { }

        public Condition(DateFormField formField, ComparisonOperators comparisonOperator, DateTime? date)
            : this(formField, comparisonOperator, date, ComparisonValueTypes.Date) { }

        public Condition(DateFormField formField, ComparisonOperators comparisonOperator, int dayOrYear)
            : this(formField, comparisonOperator, dayOrYear, dayOrYear > 31 ? ComparisonValueTypes.Year : ComparisonValueTypes.Day) { }

        public Condition(DateFormField formField, ComparisonOperators comparisonOperator, Month month)
            : this(formField, comparisonOperator, month, ComparisonValueTypes.Month) { }

        public Condition(DateFormField formField, ComparisonOperators comparisonOperator, DayOfWeek dayOfWeek)
            : this(formField, comparisonOperator, dayOfWeek, ComparisonValueTypes.WeekDay) { }

        public Condition(TextFormField formField, ComparisonOperators comparisonOperator, string text)
            : this(formField, comparisonOperator, text, ComparisonValueTypes.String) { }

        public Condition(TextFormField formField, ComparisonOperators comparisonOperator, string text, TextComparisonFlags flags)
            : this(formField, comparisonOperator, text, TextValueType(flags)) { }

        public Condition(SelectionFormField formField, ComparisonOperators comparisonOperator, string text)
            : this(formField, comparisonOperator, text, ComparisonValueTypes.String) { }

        public Condition(SelectionFormField formField, ComparisonOperators comparisonOperator, string text, TextComparisonFlags flags)
            : this(formField, comparisonOperator, text, TextValueType(flags)) { }

        public Condition(SelectionFormField formField, ComparisonOperators comparisonOperator, string text, ItemComparisonFlags flags)
            : this(formField, comparisonOperator, text, (flags & ItemComparisonFlags.ContainsSelection) != 0 ? ComparisonValueTypes.SelectionContains : ComparisonValueTypes.AListItem)
        {
            if ((flags & ItemComparisonFlags.ContainsSelection) != 0)
                ComparisonValueType = ComparisonValueTypes.SelectionContains;
        }

        private static ComparisonValueTypes TextValueType(TextComparisonFlags flags)
        {
            if ((flags & TextComparisonFlags.RegularExpression) != 0)
                return ComparisonValueTypes.RegularExpression;
            return (flags & TextComparisonFlags.IgnoreCase) != 0 ? ComparisonValueTypes.StringIgnoreCase : ComparisonValueTypes.String;
        }

        public FormField FormField { get; }
        public ComparisonOperators ComparisonOperator { get; }
        public object ComparisonValue { get; }
        public ComparisonValueTypes ComparisonValueType { get; private set; }
        public LogicalConnectives LogicalConnective { get; set; }
    }

    /// <summary>
    /// What a conditional instruction does to a form field.
    /// </summary>
    public class Instruction
    {
        public enum InstructionTypes
        {
            SetFormFieldValue = 0,
            SetFormFieldItems = 1,
            SetFormFieldProperties = 2,
            SetFormFieldOptions = 3,
            HyperlinkField = 4
        }

        private Instruction(FormField formField, InstructionTypes instructionType, object value, object elseValue, bool hasElse)
        {
            FormField = formField;
            InstructionType = instructionType;
            InstructionValue = value;
            ElseInstructionValue = elseValue;
            IsElseInstructionEnabled = hasElse;
        }

        public Instruction(FormField formField, InstructionTypes instructionType, bool value) : this(formField, instructionType, value, null, false) { }
        public Instruction(FormField formField, InstructionTypes instructionType, bool value, bool elseValue) : this(formField, instructionType, value, elseValue, true) { }
        public Instruction(FormField formField, InstructionTypes instructionType, string value) : this(formField, instructionType, value, null, false) { }
        public Instruction(FormField formField, InstructionTypes instructionType, string value, string elseValue) : this(formField, instructionType, value, elseValue, true) { }
        public Instruction(FormField formField, InstructionTypes instructionType, string[] items) : this(formField, instructionType, items, null, false) { }
        public Instruction(FormField formField, InstructionTypes instructionType, string[] items, string[] elseItems) : this(formField, instructionType, items, elseItems, true) { }
        public Instruction(FormField formField, InstructionTypes instructionType, DateTime? date) : this(formField, instructionType, date, null, false) { }
        public Instruction(FormField formField, InstructionTypes instructionType, DateTime? date, DateTime? elseDate) : this(formField, instructionType, date, elseDate, true) { }

        public FormField FormField { get; }
        public InstructionTypes InstructionType { get; }
        public object InstructionValue { get; }
        public object ElseInstructionValue { get; }
        public bool IsInitialInstruction { get; set; }
        public bool IsElseInstructionEnabled { get; set; }
        public bool IsFormFieldChangeInstruction { get; set; }
    }

    /// <summary>
    /// A named set of conditions and the instructions they trigger.
    /// </summary>
    public class ConditionalInstruction
    {
        public ConditionalInstruction(string name, Condition[] conditions, Instruction[] instructions)
        {
            Name = name;
            Conditions = conditions ?? new Condition[0];
            Instructions = instructions ?? new Instruction[0];
        }

        public string Name { get; }
        public Condition[] Conditions { get; }
        public Instruction[] Instructions { get; }
    }

    public class ConditionalInstructionCollection : ICollection
    {
        private readonly List<ConditionalInstruction> m_items = new List<ConditionalInstruction>();

        public int Count { get { return m_items.Count; } }

        public bool Add(ConditionalInstruction conditionalInstruction)
        {
            if (conditionalInstruction == null || m_items.Any(c => c.Name == conditionalInstruction.Name))
                return false;
            m_items.Add(conditionalInstruction);
            return true;
        }

        public bool Remove(string name)
        {
            return m_items.RemoveAll(c => c.Name == name) > 0;
        }

        public bool Remove(ConditionalInstruction conditionalInstruction)
        {
            return m_items.Remove(conditionalInstruction);
        }

        /// <summary>The conditional instructions with a condition on the form field.</summary>
        public ConditionalInstruction[] GetItems(FormField formField)
        {
            return m_items.Where(c => c.Conditions.Any(condition => condition.FormField == formField)).ToArray();
        }

        public ConditionalInstruction GetItem(string name)
        {
            return m_items.FirstOrDefault(c => c.Name == name);
        }

        /// <summary>
        /// Whether the field's value meets the instructions' conditions. The stand-in runs no
        /// instruction: every value is valid.
        /// </summary>
        public bool HasValidValue(FormField formField)
        {
            return true;
        }

        public IEnumerator GetEnumerator() { return m_items.GetEnumerator(); }

        void ICollection.CopyTo(Array array, int index) { ((ICollection)m_items).CopyTo(array, index); }

        object ICollection.SyncRoot { get { return this; } }

        bool ICollection.IsSynchronized { get { return false; } }
    }

    public partial class ObteZoCore
    {
        internal ConditionalInstructionCollection m_conditionalInstructions;
    }

    public partial class FormFieldCollection
    {
        /// <summary>The document's conditional instructions.</summary>
        public ConditionalInstructionCollection ConditionalInstructions
        {
            get { return m_list.Core.m_conditionalInstructions ?? (m_list.Core.m_conditionalInstructions = new ConditionalInstructionCollection()); }
        }
    }
}
