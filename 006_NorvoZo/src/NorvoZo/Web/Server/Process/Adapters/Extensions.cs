/*
 * Converts System.Drawing Size, Point and Rectangle values into plain keyed objects with lowercase
 * member names, in shapes that a JSON serializer writes as nested objects. Size and Point become
 * flat dictionaries. Rectangle becomes an anonymous object that nests its position and dimensions.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Web.Script.Serialization;

namespace NorvoZo.Web.Server.Process.Adapters
{
    static class SizeExtensions
    {
        /// <summary>
        /// For a Size of Width 640 and Height 480 this yields height 480 and width 640; the keys
        /// are lowercase, so a reader looking for "Width" finds nothing.
        /// </summary>
        public static Dictionary<string, object> Serialize(this Size size)
        {
            return new Dictionary<string, object>
                {
                    { "height", size.Height },
                    { "width", size.Width }
                };
        }
    }

    static class PointExtensions
    {
        public static Dictionary<string, object> Serialize(this Point pt)
        {
            return new Dictionary<string, object>
            {
                { "x", pt.X },
                { "y", pt.Y }
            };
        }
    }

    static class RectangleExtensions
    {
        /// <summary>
        /// Returns object rather than a dictionary: the anonymous type's property names become the
        /// keys, giving location with x and y and size with width and height, one level deeper than
        /// the flat Point and Size shapes.
        /// </summary>
        public static object Serialize(this Rectangle rect)
        {
            return new
                {
                    location = new 
                    { 
                        x = rect.X, 
                        y = rect.Y 
                    },
                    size = new
                    {
                        width = rect.Width,
                        height = rect.Height
                    }
                };
        }
    }
}
