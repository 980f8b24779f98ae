using NorvoZo.Web.Server;

namespace App.Commands
{
    class CommandMessage
    {
        public byte[] Bytes;
        public bool IsLoaded;
        public CommandPacket.PacketHeader Header;

        public CommandMessage(byte[] bytes)
        {           
            Bytes = bytes;
            Header = CommandPacket.BytesToStruct<CommandPacket.PacketHeader>(bytes);
        }

        public CommandMessage(ServerCommand command)
        {            
            Header = new CommandPacket.PacketHeader { Command = (int)command };
            Bytes = CommandPacket.StructToBytes(Header);
        }
    }
}
