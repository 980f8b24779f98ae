// Engine stand-in: the kernel's handlers of a control window: its input, its view, and its state
// flags (the state NoEvents suppresses most notifications while the kernel works on its own).
using System;

namespace NorvoZo
{
    internal sealed class InputHandler
    {
        internal InputHandler(ObteZoCore core)
        {
            Core = core;
        }

        internal ObteZoCore Core { get; private set; }
    }

    internal sealed class ViewHandler
    {
        internal ViewHandler(ObteZoCore core)
        {
            Core = core;
        }

        internal ObteZoCore Core { get; private set; }
    }

    public partial class ObteZoCore
    {
        private readonly StateHandler m_stateHandler = new StateHandler();

        /// <summary>
        /// The state flags of the document's window.
        /// </summary>
        internal StateHandler StateHandler
        {
            get { return m_stateHandler; }
        }
    }

    internal sealed class StateHandler
    {
        private int state;

        internal int GetState()
        {
            return state;
        }

        internal void SetState(int value)
        {
            state = value;
        }
    }
}
