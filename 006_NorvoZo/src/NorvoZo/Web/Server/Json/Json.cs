using Microsoft.CSharp.RuntimeBinder;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Json;

namespace NorvoZo.Web.Server.Json
{
    /// <summary>
    /// The exception that is thrown when the end of input is found unexpectedly while parsing.
    /// </summary>
    public class UnexpectedEndOfInputException : ParserException
    {
        #region public UnexpectedEndOfInputException(int pos)
        /// <summary>
        /// Initialises a new instance of UnexpectedEndOfInputException with the specified position.
        /// </summary>
        /// <param name="pos">The position of this UnexpectedEndOfInputException.</param>
        public UnexpectedEndOfInputException(int pos)
            : base("Unexpected end of input.", pos)
        { }
        #endregion
    }

    /// <summary>
    /// The exception that is thrown when an unexpected token is found while parsing.
    /// </summary>
    public class UnexpectedTokenException : ParserException
    {
        #region public UnexpectedTokenException(int pos, char token)
        /// <summary>
        /// Initialises a new instance of UnexpectedTokenException with the specified position and token.
        /// </summary>
        /// <param name="pos">The position of this UnexpectedTokenException.</param>
        /// <param name="token">The token where the exception occured.</param>
        public UnexpectedTokenException(int pos, char token)
            : base("Unexpected token: '" + token.ToString() + "'", pos)
        { }
        #endregion
    }

    /// <summary>
    /// The exception that is thrown when a unicode code point is invalid while parsing.
    /// </summary>
    public class InvalidCodePointException : ParserException
    {
        #region public InvalidCodePointException(int pos, string codePoint)
        /// <summary>
        /// Initialises a new instance of InvalidCodePointException with the specified position and code point.
        /// </summary>
        /// <param name="pos">The position of this InvalidCodePointException.</param>
        /// <param name="codePoint">The unicode code point where the exception occured.</param>
        public InvalidCodePointException(int pos, string codePoint)
            : base("Invalid unicode code point: " + codePoint, pos)
        { }
        #endregion
    }

    /// <summary>
    /// The exception that is thrown when a token is not a valid literal name while parsing.
    /// </summary>
    public class UnknownLiteralNameTokenException : ParserException
    {
        #region public UknownLiteralNameTokenException(int pos, string literalNameToken)
        /// <summary>
        /// Initialises a new instance of UnknownLiteralNameTokenException with the specified position and literal name token.
        /// </summary>
        /// <param name="pos">The position of this UnknownLiteralNameTokenException.</param>
        /// <param name="literalNameToken">The literal name token where the exception occured.</param>
        public UnknownLiteralNameTokenException(int pos, string literalNameToken)
            : base("Unknown literal name token: " + literalNameToken, pos)
        { }
        #endregion
    }

    /// <summary>
    /// The exception that is thrown when a number is in an invalid format while parsing.
    /// </summary>
    public class InvalidNumberFormatException : ParserException
    {
        #region public InvalidNumberFormatException(int pos, string number)
        /// <summary>
        /// Initialises a new instance of InvalidNumberFormatException with the specified position and number.
        /// </summary>
        /// <param name="pos">The position of this InvalidNumberFormatException.</param>
        /// <param name="number">The number token where the exception occured.</param>
        public InvalidNumberFormatException(int pos, string number)
            : base("Invalid number format: " + number, pos)
        { }
        #endregion
    }

    /// <summary>
    /// The exception that is thrown when a defined property already exists while parsing.
    /// </summary>
    public class ExistingPropertyException : ParserException
    {
        #region public ExistingPropertyException(int pos, string propertyName)
        /// <summary>
        /// Initialises a new instance of ExistingPropertyException with the specified position and property name.
        /// </summary>
        /// <param name="pos">The position of this ExistingPropertyException.</param>
        /// <param name="propertyName">The name of the existing property.</param>
        public ExistingPropertyException(int pos, string propertyName)
            : base(String.Format("Property \"{0}\" already exists.", propertyName), pos)
        { }
        #endregion
    }

    /// <summary>
    /// The exception that is thrown when a parse error of unknown source, i.e. no specialised exception defined for this type.
    /// </summary>
    public class UnknownParseErrorException : ParserException
    {
        #region public UnknownParseErrorException(int pos, string message)
        /// <summary>
        /// Initialises a new instance of UnknownParseErrorException with the specified position and message.
        /// </summary>
        /// <param name="pos">The position of this UnknownParseErrorException.</param>
        /// <param name="message">The error message where the exception occured.</param>
        public UnknownParseErrorException(int pos, string message)
            : base(message, pos)
        { }
        #endregion
    }

    // Helper exceptions for serializer errors
    [System.Reflection.Obfuscation(Exclude = true)]
    abstract class SerializerException : Exception
    {
        #region public SerializerException(string message)
        /// <summary>
        /// Unlike the parser exceptions above, this hierarchy derives from Exception rather than
        /// ParserException and keeps no input position. A handler that catches ParserException
        /// therefore never sees serializer errors. The class is abstract, so this constructor only
        /// runs through a subclass, and the message is passed on unchanged.
        /// </summary>
        public SerializerException(string message)
            : base(message) { }
        #endregion
    }

    /// <summary>
    /// Catch-all for serializer failures that have no dedicated subclass, the counterpart of
    /// UnknownParseErrorException. It has no access modifier, so it is internal and can be caught
    /// by its own type only inside this assembly.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    class UnknownSerializerException : SerializerException
    {
        #region public UnknownSerializerException(string message)
        /// <summary>
        /// The message is the only payload, with no position and no inner exception, so all context
        /// has to go into the text.
        /// </summary>
        public UnknownSerializerException(string message)
            : base(message) { }
        #endregion
    }

    /// <summary>
    /// A separate type lets callers catch this case apart from UnknownSerializerException. Catching
    /// SerializerException covers both.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    class CircularReferenceException : SerializerException
    {
        #region public CircularReferenceException(string message)
        /// <summary>
        /// Stores the message as given, like the base constructor.
        /// </summary>
        public CircularReferenceException(string message)
            : base(message) { }
        #endregion
    }
}
