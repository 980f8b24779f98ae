/*
 * Extension helpers that find XML child elements, descendants and attributes by local name alone,
 * ignoring namespace and letter case, plus a check of a file extension against a fixed set of
 * image types.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Collections.Generic;

namespace FilesConverter
{
    internal static class Extensions
    {

        internal static IEnumerable<XElement> ElementsAnyNS(this XContainer elem, string localName)
        {
            // Both names are lowercased before comparing, so "Item" in any namespace matches
            // "item"; only direct children are searched.
            return elem.Elements().Where(e => e.Name.LocalName.ToLower() == localName.ToLower());
        }
        internal static XElement ElementAnyNS(this XContainer elem, string localName)
        {
            // Yields null when no child matches.
            return ElementsAnyNS(elem, localName).FirstOrDefault();
        }

        internal static IEnumerable<XElement> DescendantsAnyNS(this XContainer elem, string localName)
        {
            // Unlike ElementsAnyNS, this searches the whole subtree in document order.
            return elem.Descendants().Where(e => e.Name.LocalName.ToLower() == localName.ToLower());
        }
        internal static XElement DescendantAnyNS(this XContainer elem, string localName)
        {
            return DescendantsAnyNS(elem, localName).FirstOrDefault();
        }

        internal static XAttribute AttributeAnyNS(this XElement elem, string localName)
        {
            return elem.Attributes().FirstOrDefault(a => a.Name.LocalName.ToLower() == localName.ToLower());
        }

        internal static bool IsImageFileExt(this string ext)
        {
            // Matching is exact and case-sensitive and needs the leading dot, so ".PNG" or "png"
            // returns false.
            switch (ext)
            {
                case ".png":
                case ".svg":
                case ".gif":
                case ".jpg":
                case ".jpeg":
                    return true;
                default:
                    break;
            }
            return false;
        }
    }
}
