/*
 * Carries one stream payload together with its stream type and an integer index. All three are set
 * once by the constructor and exposed read-only.
 */
namespace Internal
{
    internal class StreamRequest
    {
        private readonly byte[] data;
        public byte[] Data
        {
            get { return data; }
        }
        private readonly NorvoZo.Web.StreamType streamType;
        public NorvoZo.Web.StreamType StreamType
        {
            get
            {
                return streamType;
            }
        }
        private readonly int index;
        public int Index
        {
            get
            {
                return this.index;
            }
        }
        /// <summary>
        /// The array reference is stored as given, so later changes to the caller's array show
        /// through Data.
        /// </summary>
        public StreamRequest(byte[] data, NorvoZo.Web.StreamType streamType, int index)
        {
            this.data = data;
            this.streamType = streamType;
            this.index = index;
        }
    }
}
