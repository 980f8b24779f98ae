using System;

namespace App.Ribbon
{
    class ItemIndexEventArgs : EventArgs
    {
        int index;
        StringListItem2 descriptor;

        public ItemIndexEventArgs(StringListItem2 descriptor, int index)
        {
            this.Descriptor = descriptor;
            this.Index = index;
        }

        public int Index
        {
            get
            {
                return index;
            }
            private set
            {
                index = value;
            }
        }

        public StringListItem2 Descriptor
        {
            get
            {
                return descriptor;
            }
            private set
            {
                descriptor = value;
            }
        }
    }
}
