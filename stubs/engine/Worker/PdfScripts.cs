// Engine stand-in: the document-level JavaScript of a saved PDF (SaveSettings.
// DocumentLevelJavaScriptActions), kept in the catalog's name tree, which a PDF viewer runs when
// it opens the document.
using System.Collections.Generic;
using System.Text;

namespace NorvoZo
{
    public partial class ObteZoCore
    {
        /// <summary>
        /// Adds the scripts to the PDF's objects (the catalog is the first) as JavaScript actions.
        /// </summary>
        private static void AddPdfScripts(List<string> objects, SaveSettings settings)
        {
            string[] scripts = settings != null ? settings.DocumentLevelJavaScriptActions : null;
            if (scripts == null || scripts.Length == 0)
                return;
            StringBuilder names = new StringBuilder();
            for (int i = 0; i < scripts.Length; i++)
            {
                objects.Add("<< /S /JavaScript /JS (" + scripts[i].Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)") + ") >>");
                names.Append("(JS").Append(i).Append(") ").Append(objects.Count).Append(" 0 R ");
            }
            objects.Add("<< /Names [" + names + "] >>");
            objects[0] = objects[0].Replace(" >>", " /Names << /JavaScript " + objects.Count + " 0 R >> >>");
        }
    }
}
