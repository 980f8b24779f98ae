/*
 * Turns a nested dictionary that describes a ribbon button border into typed objects. Border reads
 * the side keys "left", "top", "right" and "bottom" and builds a BorderStyle from the dictionary
 * stored under each one. BorderStyle starts from default values and overwrites only the color,
 * width and style keys that are present. Sides not named in the dictionary stay null, and other
 * keys are skipped.
 */
using System.Collections.Generic;

namespace NorvoZo.Web.Server.Process.Ribbon
{
    /// <summary>
    /// Ribbon button border style class
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    internal class BorderStyle
    {
	    private string m_strStyle;
	    private string m_strColor;
	    private string m_strWidth;

        /// <summary>
        /// The dictionary constructor chains to this one, so a side given as null or as an empty
        /// dictionary still gets solid, black, 1px.
        /// </summary>
        public BorderStyle()
	    {
		    this.Style = "solid";
		    this.Color = "black";
		    this.Width = "1px";
	    }

        /// <summary>
        /// Constructor for converting a dictionary object to a <see cref="BorderStyle" /> object
        /// </summary>
        /// <param name="dictBorderStyle"></param>
        public BorderStyle(Dictionary<string, object> dictBorderStyle) : this()
	    {
            if (dictBorderStyle != null)
            {
                if (dictBorderStyle.ContainsKey("color"))
                {
                    // Values are cast with (string), so a non-string value such as a number throws
                    // InvalidCastException.
                    this.Color = (string)dictBorderStyle["color"];
                }
                if (dictBorderStyle.ContainsKey("width"))
                {
                    this.Width = (string)dictBorderStyle["width"];
                }
                if (dictBorderStyle.ContainsKey("style"))
                {
                    this.Style = (string)dictBorderStyle["style"];
                }
            }
	    }

	    public string Style { get { return m_strStyle; } set { m_strStyle = value; } }
	    public string Color { get { return m_strColor; } set { m_strColor = value; } }
	    public string Width { get { return m_strWidth; } set { m_strWidth = value; } }
    }

    /// <summary>
    /// Ribbon button border class
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    internal class Border
    {
	    private BorderStyle m_boderLeft;
	    private BorderStyle m_boderTop;
	    private BorderStyle m_boderRight;
	    private BorderStyle m_boderBottom;

        /// <summary>
        /// Constructor, which converts dictionary object to a <see cref="Border" /> object.
        /// </summary>
        /// <param name="dictBorder"></param>
        public Border(Dictionary<string, object> dictBorder = null)
	    {
		    // A null dictionary, including the parameterless call, leaves all four sides null.
		    if (dictBorder != null)
		    {
			    foreach (string strBorderSideKey in dictBorder.Keys)
			    {
				    // The cast runs before the key is matched, so the value under any key, even
				    // one not handled, must be a dictionary or null; for example {"left":
				    // {"color": "red"}} gives Left a solid, 1px, red style.
				    Dictionary<string, object> dictBorderStyle = (Dictionary<string, object>)dictBorder[strBorderSideKey];
				    switch (strBorderSideKey)
				    {
					    case "left":
						    this.Left = new BorderStyle(dictBorderStyle);
						    break;
					    case "top":
						    this.Top = new BorderStyle(dictBorderStyle);
						    break;
					    case "right":
                            this.Right = new BorderStyle(dictBorderStyle);
						    break;
					    case "bottom":
                            this.Bottom = new BorderStyle(dictBorderStyle);
						    break;
				    }
			    }
		    }
	    }

	    public BorderStyle Left { get { return m_boderLeft; } set { m_boderLeft = value; } }
	    public BorderStyle Top { get { return m_boderTop; } set { m_boderTop = value; } }
	    public BorderStyle Right { get { return m_boderRight; } set { m_boderRight = value; } }
	    public BorderStyle Bottom { get { return m_boderBottom; } set { m_boderBottom = value; } }
    }
}
