using System.Collections.Generic;
using System.Linq;
using NorvoZo;
using NorvoZo.DocumentServer;
using NorvoZo.DocumentServer.Fields;
using NorvoZo.ServerVisualisation;

namespace ᜅ
{
    /// <summary>
    /// A merge block as the field navigator shows it: its name (without the merge block prefix),
    /// the merge blocks nested in it and the merge fields in it that are in no nested block.
    /// </summary>
    internal class ContextItem
    {
        private readonly SubTextPart m_part;

        private ContextItem(SubTextPart part)
        {
            m_part = part;
            Items = new List<ContextItem>();
            Fields = new List<MergeField>();
        }

        public SubTextPart SubTextPart => m_part;

        public List<ContextItem> Items { get; }

        public List<MergeField> Fields { get; }

        public string Name
        {
            get { return m_part.Name.Substring(MailMerge.MergeBlockNamePrefix.Length); }
            set { m_part.Name = MailMerge.MergeBlockNamePrefix + value; }
        }

        internal bool Contains(int position)
        {
            return position >= m_part.Start && position < m_part.Start + m_part.Length;
        }

        /// <summary>Places the caret at the start of the block and scrolls to it.</summary>
        public void ScrollToStart()
        {
            m_part.ScrollTo();
        }

        public override int GetHashCode()
        {
            return m_part.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return obj is ContextItem && ((ContextItem)obj).m_part == m_part;
        }

        public object Serialize()
        {
            return new
            {
                type = "MERGEBLOCK",
                name = Name,
                hashcode = GetHashCode(),
                items = Items.Select(i => i.Serialize()).ToArray(),
                fields = Fields.Select(f => f.Serialize()).ToArray()
            };
        }

        /// <summary>The merge blocks of the document, nested as they are in the text.</summary>
        public static IEnumerable<ContextItem> GetMergeBlocks(TextViewGenerator textView)
        {
            var blocks = textView.SubTextParts.OfType<SubTextPart>()
                .Where(p => NorvoZo.DocumentServer.DataSources.DataSourceManager.IsMergeBlock(p))
                .OrderBy(p => p.Start).ThenByDescending(p => p.Length)
                .Select(p => new ContextItem(p)).ToList();
            var roots = new List<ContextItem>();
            foreach (var block in blocks)
            {
                var parent = blocks.LastOrDefault(b => b != block && b.Contains(block.m_part.Start) && b.m_part.Length >= block.m_part.Length && blocks.IndexOf(b) < blocks.IndexOf(block));
                (parent != null ? parent.Items : roots).Add(block);
            }
            foreach (var field in textView.ApplicationFields.OfType<ApplicationField>().Where(f => f.TypeName == "MERGEFIELD"))
            {
                var block = blocks.LastOrDefault(b => b.Contains(field.Start));
                block?.Fields.Add(new MergeField(field));
            }
            return roots;
        }
    }

    internal static class ContextItemExtensions
    {
        /// <summary>The block with the hash code, at any depth.</summary>
        public static ContextItem FindBlock(this List<ContextItem> items, int hashcode)
        {
            foreach (var item in items)
            {
                if (item.GetHashCode() == hashcode)
                    return item;
                var found = item.Items.FindBlock(hashcode);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>The merge field in a block whose application field has the hash code.</summary>
        public static MergeField FindField(this List<ContextItem> items, int hashcode)
        {
            foreach (var item in items)
            {
                var field = item.Fields.FirstOrDefault(f => f.ApplicationField.GetHashCode() == hashcode) ?? item.Items.FindField(hashcode);
                if (field != null)
                    return field;
            }
            return null;
        }

        public static object Serialize(this MergeField field)
        {
            return new
            {
                type = "MERGEFIELD",
                name = field.Name,
                hashcode = field.ApplicationField.GetHashCode()
            };
        }
    }
}
