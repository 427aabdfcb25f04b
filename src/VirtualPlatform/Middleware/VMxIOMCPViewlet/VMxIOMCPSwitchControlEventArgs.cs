using System;
using Siemens.VirtualPlatform.Common.VMxIOMCPViewlet;

namespace Siemens.VirtualPlatform.Middleware.VMxIOMCPViewlet
{
    /// <summary>
    /// A rotary switch turned; its new position is already in the element it is bound to.
    /// </summary>
    public class VMxIOMCPRotarySwitchControlEventArgs : EventArgs
    {
        public VMxIOMCPRotarySwitchControlEventArgs(VMxIOMCPElementIdentityEnum identity)
        {
            Identity = identity;
        }

        public VMxIOMCPElementIdentityEnum Identity { get; }
    }

    /// <summary>
    /// The key switch turned to Value.
    /// </summary>
    public class VMxIOMCPKeySwitchControlEventArgs : EventArgs
    {
        public VMxIOMCPKeySwitchControlEventArgs(VMxIOMCPElementIdentityEnum identity, byte value)
        {
            Identity = identity;
            Value = value;
        }

        public VMxIOMCPElementIdentityEnum Identity { get; }
        public byte Value { get; }
    }
}
