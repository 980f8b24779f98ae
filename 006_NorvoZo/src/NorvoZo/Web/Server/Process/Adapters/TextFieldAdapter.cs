/*
 * Adapts text fields and their collections, picking the adapter class that matches a field's
 * runtime type. TextFieldAdapter.Adapt is the one factory used by the collection's lookups, by Add
 * and by its item adapter, so every field adapter these classes hand out comes through it. Removal
 * runs the other way: the client sends back the hashcode and index it was given, the collection
 * turns them into an adapter and unwraps the field. The date and text form field adapters add
 * their own properties and extend the serialized dictionary from their base.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using NorvoZo;

namespace NorvoZo.Web.Server.Process.Adapters
{
    [Obfuscation(Exclude = true)]
    class TextFieldAdapter : FieldAdapter<TextField>
    {
        public TextFieldAdapter(TextField field, int index = -1)
            : base(field, index) { }

        /// <summary>
        /// The tests run in order and the first match wins, so a type that derives from another
        /// must be tested before it; FormField comes after the specific form fields, and
        /// TextFieldAdapter is the fallback. A null field matches no test and becomes a
        /// TextFieldAdapter around null.
        /// </summary>
        public static ObteZoClassAdapter Adapt(TextField textField, int index = -1) {
            if (textField is ApplicationField) return new ApplicationFieldAdapter((ApplicationField)textField, index);
            if (textField is DocumentLink) return new DocumentLinkAdapter((DocumentLink)textField, index);
            if (textField is HypertextLink) return new HypertextLinkAdapter((HypertextLink)textField, index);
            if (textField is PageNumberField) return new PageNumberFieldAdapter((PageNumberField)textField, index);
            if (textField is TextFormField) return new TextFormFieldAdapter((TextFormField)textField, index);
            if (textField is DateFormField) return new DateFormFieldAdapter((DateFormField)textField, index);
            if (textField is CheckFormField) return new CheckFormFieldAdapter((CheckFormField)textField, index);
            if (textField is SelectionFormField) return new SelectionFormFieldAdapter((SelectionFormField)textField, index);
            if (textField is FormField) return new FormFieldAdapter((FormField)textField, index);
            else return new TextFieldAdapter(textField, index);
        }
    }

    /// <summary>
    /// Common base for field collections; it adds the CanAdd flag to the collection adapter.
    /// </summary>
    [Obfuscation(Exclude = true)]
    abstract class FieldCollectionAdapter<TCollection, TField> : CollectionAdapter<TCollection, TField>
        where TCollection: class, TextFieldCollectionBase
        where TField: TextField
    {
        public FieldCollectionAdapter(TCollection fields)
            : base(fields) { }

        public bool CanAdd => m_wrapped.CanAdd;
    }

    [Obfuscation(Exclude = true)]
    class TextFieldCollectionAdapter : FieldCollectionAdapter<TextFieldCollection, TextField>
    {
        public TextFieldCollectionAdapter(TextFieldCollection fields)
            : base(fields) { }

        /// <summary>
        /// Builds a new field from the text and adds it. Returns null when the collection refuses
        /// the field; otherwise returns the adapter chosen by Adapt, with index -1.
        /// </summary>
        public ObteZoClassAdapter Add(string text) {
            var f = new TextField(text);
            if (!m_wrapped.Add(f))
                return null;
            return TextFieldAdapter.Adapt(f);
        }

        public void Clear(bool keepText) => m_wrapped.Clear(keepText);
        /// <summary>
        /// Whatever GetItem returns goes to Adapt, so a null result gives an adapter around null.
        /// </summary>
        public ObteZoClassAdapter GetItem() => TextFieldAdapter.Adapt(m_wrapped.GetItem());
        public ObteZoClassAdapter GetItem(int id) => TextFieldAdapter.Adapt(m_wrapped.GetItem(id));

        /// <summary>
        /// The hashcode and index are the pair PrepareForJsApi sent to the client.
        /// GetAdapterByHashcode turns them back into an adapter, and the field it wraps is removed.
        /// </summary>
        public bool Remove(int hashcode, int index) {
            var item = GetAdapterByHashcode(hashcode, index).Wrapped as TextField;
            return m_wrapped.Remove(item);
        }

        /// <summary>
        /// Same lookup; keepText is passed on to the collection's Remove.
        /// </summary>
        public bool Remove(int hashcode, int index, bool keepText) {
            var item = GetAdapterByHashcode(hashcode, index).Wrapped as TextField;
            return m_wrapped.Remove(item, keepText);
        }

        /// <summary>
        /// Collection items use the same type dispatch as the lookups and keep their index.
        /// </summary>
        protected override ObteZoClassAdapter Adapt(TextField item, int index)
            => TextFieldAdapter.Adapt(item, index);
    }


    [Obfuscation(Exclude = true)]
    class DateFormFieldAdapter : FormFieldAdapter<DateFormField>
    {
        public DateFormFieldAdapter(DateFormField field, int index = -1)
            : base(field, index) { }

        /// <summary>
        /// Exchanged as the number ToUnixDateTime produces rather than as a DateTime; null means no
        /// date in both directions.
        /// </summary>
        public object Date {
            get => m_wrapped.Date?.ToUnixDateTime();
            set {
                if (value is null) m_wrapped.Date = null;
                else {
                    var unixnil = new DateTime(1601, 1, 1);
                    // The value may be any boxed numeric type and is converted to a long.
                    var date = DateTimeExtensions.FromUnixDateTime(Convert.ToInt64(value));

                    // Dates earlier than 1 January 1601 are rejected with
                    // ArgumentOutOfRangeException, and the stored date stays unchanged.
                    if (unixnil <= date)
                        m_wrapped.Date = date;
                    else
                        throw new ArgumentOutOfRangeException(
                            "Form field's date is out of range. The minimum time is '-11644477200000'."
                        );
                }
            }
        }
        public string DateFormat { get => m_wrapped.DateFormat; set => m_wrapped.DateFormat = value; }
        public string[] SupportedDateFormats => m_wrapped.SupportedDateFormats;
        public int EmptyWidth {
            get => m_wrapped.EmptyWidth;
            set => m_wrapped.EmptyWidth = value;
        }


        /// <summary>
        /// Extends the base field dictionary with the date value (null when unset), the date format
        /// and the empty width. These keys overwrite any base keys of the same name.
        /// </summary>
        public override Dictionary<string, object> Serialize() {
            var dict = base.Serialize();
            dict["date"] = Date;
            dict["dateFormat"] = DateFormat;
            dict["emptyWidth"] = EmptyWidth;

            return dict;
        }
    }

    [Obfuscation(Exclude = true)]
    class TextFormFieldAdapter : FormFieldAdapter<TextFormField>
    {
        public TextFormFieldAdapter(TextFormField field, int index = -1)
               : base(field, index) { }

        public int EmptyWidth {
            get => m_wrapped.EmptyWidth;
            set => m_wrapped.EmptyWidth = value;
        }

        /// <summary>
        /// Adds only emptyWidth to the base field dictionary.
        /// </summary>
        public override Dictionary<string, object> Serialize() {
            var dict = base.Serialize();
            dict["emptyWidth"] = EmptyWidth;
            return dict;
        }
    }
}
