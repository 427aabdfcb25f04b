/*
 * Carries one press or release of a panel key, with the key's identity, as VCMcpButton and its
 * subclasses raise it whenever IsPressed changes.
 */
using System;
using Siemens.VirtualPlatform.Common.VMxIOMCPViewlet;

namespace Siemens.VirtualPlatform.Middleware.VMxIOMCPViewlet
{
    /// <summary>
    /// A key pressed or released on the panel.
    /// </summary>
    public class VMxIOMCPButtonEventArgs : EventArgs
    {
        public VMxIOMCPButtonEventArgs(VMxIOMCPElementIdentityEnum identity, bool pressed)
        {
            Identity = identity;
            Pressed = pressed;
        }

        public VMxIOMCPElementIdentityEnum Identity { get; }
        public bool Pressed { get; }

        /// <summary>
        /// False for None, which is also the identity of a VCMcpButton whose Identity was never
        /// set, since None is the enum's default value.
        /// </summary>
        public bool IsValid()
        {
            return Identity != VMxIOMCPElementIdentityEnum.None;
        }
    }
}
