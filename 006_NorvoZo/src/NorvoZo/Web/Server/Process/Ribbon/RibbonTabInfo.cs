/*
 * Holds a ribbon tab name paired with an integer seed; the parameterless constructor and public
 * setters let a JSON serializer create instances and fill them.
 */
namespace NorvoZo.Web.Server.Process.Ribbon
{
    using System.Reflection;

    /// <summary>
    /// For serialization to JSON.
    /// </summary>
    [Obfuscation(Exclude = true)]
    internal class RibbonTabInfo
    {
        #region constructors and destructors
        /// <summary>
        /// Leaves TabName null and Seed zero until the properties are set.
        /// </summary>
        public RibbonTabInfo() { }
        public RibbonTabInfo(string tabName, int seed)
        {
            this.TabName                        = tabName;
            this.Seed                           = seed;
        }
        #endregion

        #region properties
        public string TabName { get; set; }
        public int Seed { get; set; }
        #endregion
    }
}
