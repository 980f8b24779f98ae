/*
 * Bundles a server command with a byte buffer and a length; all three are set once in the
 * constructor and are read-only afterward because every setter is private.
 */
namespace Internal
{
    using NorvoZo.Web.Server;

    internal class ServerCommandMessage
    {
        private ServerCommand command;
        private byte[] data;
        private int length;

        public ServerCommand Command {
            get {
                return command;
            }
            private set {
                command = value;
            }
        }

        public byte[] Data {
            get {
                return this.data;
            }
            private set {
                this.data = value;
            }
        }

        public int Length {
            get {
                return this.length;
            }
            private set {
                this.length = value;
            }
        }

        /// <summary>
        /// The array reference is stored as given, so later changes to it by the caller show
        /// through Data; length is not checked against data.Length or for null data.
        /// </summary>
        public ServerCommandMessage(ServerCommand command, byte[] data, int length)
        {
            Command = command;
            Data = data;
            Length = length;
        }
    }
}
