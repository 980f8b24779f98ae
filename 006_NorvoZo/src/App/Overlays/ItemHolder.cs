/*
 * Holds a single DataContainer given at construction; the private setter means the reference
 * cannot be replaced afterwards.
 */
using Frames;

namespace App.Overlays
{
    internal class ItemHolder
    {
        private DataContainer _item;

        public ItemHolder(DataContainer item)
        {
            Item = item;
        }

        public DataContainer Item
        {
            get
            {
                return _item;
            }
            private set
            {
                _item = value;
            }
        }
    }
}
