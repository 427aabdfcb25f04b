using System.Collections.Generic;
using System.Linq;
using Siemens.VirtualPlatform.Common.VMxIOMCPViewlet;

namespace Siemens.VirtualPlatform.Middleware.VMxIOMCPViewlet
{
    /// <summary>
    /// The element table: key n (from JOG, 0) is the input bit I(112 + n/8).(n%8) and has its lamp at
    /// the output bit of the same number; the override switches and the key switch are input bytes.
    /// </summary>
    public class VMxIOMCPElementContainer : IVMxIOMCPElementContainer
    {
        private const int FirstKeyByte = 112;

        public VMxIOMCPElementContainer(IVMxIOMCPButtonCustomContent buttonCustomContent)
        {
            for (VMxIOMCPElementIdentityEnum key = VMxIOMCPElementIdentityEnum.JOG; key <= VMxIOMCPElementIdentityEnum.EMERGENCY_STOP; key++)
            {
                int n = key - VMxIOMCPElementIdentityEnum.JOG;
                string bit = string.Format("{0}.{1}", FirstKeyByte + n / 8, n % 8);
                McpInputElementContainer.Add(key, new VMxIOMCPButtonElement(key, "I" + bit));
                McpOutputElementContainer.Add(key, new VMxIOMCPLedElement(key, "Q" + bit));
            }

            McpInputElementContainer.Add(VMxIOMCPElementIdentityEnum.FEED_OVERRIDE,
                new VMxIOMCPRotarySwitchElement(VMxIOMCPElementIdentityEnum.FEED_OVERRIDE, "IB117"));
            McpInputElementContainer.Add(VMxIOMCPElementIdentityEnum.SPINDLE_OVERRIDE,
                new VMxIOMCPRotarySwitchElement(VMxIOMCPElementIdentityEnum.SPINDLE_OVERRIDE, "IB118"));
            McpInputElementContainer.Add(VMxIOMCPElementIdentityEnum.KEY_SWITCH,
                new VMxIOMCPKeySwitchElement(VMxIOMCPElementIdentityEnum.KEY_SWITCH, "IB119"));
        }

        public Dictionary<VMxIOMCPElementIdentityEnum, IVMxIOMCPInputElement> McpInputElementContainer { get; } =
            new Dictionary<VMxIOMCPElementIdentityEnum, IVMxIOMCPInputElement>();

        public Dictionary<VMxIOMCPElementIdentityEnum, IVMxIOMCPLedElement> McpOutputElementContainer { get; } =
            new Dictionary<VMxIOMCPElementIdentityEnum, IVMxIOMCPLedElement>();

        /// <summary>
        /// Hands every element the OA station it resolves, reads and writes through.
        /// </summary>
        public void Init(IVMxIOOAStation oaStation)
        {
            foreach (IVMxIOMCPElement element in McpInputElementContainer.Values.Concat<IVMxIOMCPElement>(McpOutputElementContainer.Values))
            {
                element.Init(oaStation);
            }
        }
    }
}
