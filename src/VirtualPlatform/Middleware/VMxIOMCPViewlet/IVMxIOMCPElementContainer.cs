using System.Collections.Generic;
using Siemens.VirtualPlatform.Common.VMxIOMCPViewlet;

namespace Siemens.VirtualPlatform.Middleware.VMxIOMCPViewlet
{
    /// <summary>
    /// The panel's elements by identity: what it writes to PLC inputs and the lamps it reads.
    /// </summary>
    public interface IVMxIOMCPElementContainer
    {
        Dictionary<VMxIOMCPElementIdentityEnum, IVMxIOMCPInputElement> McpInputElementContainer { get; }
        Dictionary<VMxIOMCPElementIdentityEnum, IVMxIOMCPLedElement> McpOutputElementContainer { get; }
    }
}
