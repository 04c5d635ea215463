/*
 * Carries the key a state request is answered with. ApplicationState is set by the application but
 * can be read only internally.
 */
using System;

namespace Tizen.Bixby
{
    public class StateRequestEventArgs : EventArgs
    {
        internal StateRequestEventArgs(int key)
        {
            AppStateHandlerKey = key;
        }

        public int AppStateHandlerKey
        {
            get;
            internal set;
        }

        public String ApplicationState
        {
            internal get;
            set;
        }       
    }

}
