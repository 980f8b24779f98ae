/*
 * Event data that pairs an object with a ribbon menu item and an optional message, which is null
 * when omitted.
 */
namespace App.Ribbon {
   internal class SourceEventArgs : System.EventArgs {
      private object source;
      private string message;
      private RibbonMenuItem info;
      public SourceEventArgs(object source, RibbonMenuItem info, string message = null) {
         Source = source;
         Message = message;
         Info = info;
      }
      public object Source { get { return source; } private set { source = value; } }
      public string Message { get { return message; } private set { message = value; } }
      /// <summary>
      /// Unlike Source and Message, Info has a public setter, so it can be replaced after
      /// construction.
      /// </summary>
      public RibbonMenuItem Info { get { return info; } set { info = value; } }
   }
}
