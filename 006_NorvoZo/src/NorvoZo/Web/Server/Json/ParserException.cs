using System;

namespace NorvoZo.Web.Server.Json
{
    /// <summary>
    /// The base of the exceptions thrown while parsing JSON text; it keeps the position in the
    /// input where parsing failed.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public abstract class ParserException : Exception
    {
        protected ParserException(string message, int pos)
            : base(message)
        {
            Position = pos;
        }

        /// <summary>The position in the input where parsing failed.</summary>
        public int Position { get; }
    }
}
