namespace NorvoZo.Web.Server.Process.Adapters {
    /// <summary>
    /// Specifies the call direction.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    internal enum CallDirection {
        /// <summary>
        /// Not specified
        /// </summary>
        None = 0,
        /// <summary>
        /// Get an object via a get_X() member
        /// </summary>
        Get = 1,
        /// <summary>
        /// Set an object via a set_X() member
        /// </summary>
        Set = 2
    }

    /// <summary>
    /// Specifies the type of an Adapter member.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    internal enum MemberType {
        /// <summary>
        /// Unknown
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Property
        /// </summary>
        Property = 1,
        /// <summary>
        /// Function
        /// </summary>
        Method = 2
    }
}
