using NorvoZo.DocumentServer.Fields;

namespace NorvoZo.Web.Server.Process
{
    /// <summary>
    /// An application field as the document server's field of its type (MERGEFIELD, IF, DATE,
    /// INCLUDETEXT, NEXT, NEXTIF); null for other fields.
    /// </summary>
    internal static class FieldAdapterExtensions
    {
        public static FieldAdapter ToFieldAdapter(this ApplicationField field)
        {
            switch (field.GetFieldType())
            {
                case FieldType.MergeField:
                    return new MergeField(field);
                case FieldType.IfField:
                    return new IfField(field);
                case FieldType.DateField:
                    return new DateField(field);
                case FieldType.IncludeTextField:
                    return new IncludeText(field);
                case FieldType.NextField:
                    return new NextField(field);
                case FieldType.NextIfField:
                    return new NextIfField(field);
                default:
                    return null;
            }
        }
    }
}
