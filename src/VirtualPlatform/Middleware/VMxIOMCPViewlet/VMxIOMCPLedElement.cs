/*
 * A lamp element reads its PLC output bit through the OA station and stores it as a bool Value.
 * The change notification from that Value updates the bound lamp control's State.
 */
using Siemens.SAF.Libraries.Infrastructure.BTrace;
using Siemens.VirtualCommisioning.Utilities;
using Siemens.VirtualPlatform.Common.VMxIOMCPViewlet;

namespace Siemens.VirtualPlatform.Middleware.VMxIOMCPViewlet
{
    /// <summary>
    /// A lamp: lit while its PLC output bit is not 0.
    /// </summary>
    public class VMxIOMCPLedElement : VMxIOMCPElement<bool>, IVMxIOMCPLedElement
    {
        public VMxIOMCPLedElement(VMxIOMCPElementIdentityEnum id, string adress) : base(id, adress)
        {
        }

        public bool ReadValueFromOA()
        {
            if (OAElementIdentity == null)
            {
                VCTracer.Text(SLBTraceLevelProvider.Err(), "No identity for adress {0}!", Adress);
                return false;
            }

            // This needs a successful AssignIdentity first, which in turn needs Init to have
            // handed over a station.
            IVCResult<ulong> readResult = OAStation.ReadValue(OAElementIdentity);
            if (!readResult.Succeeded)
            {
                VCTracer.Text(SLBTraceLevelProvider.Err(), "Can't read adress {0}!", Adress);
                return false;
            }

            // Any nonzero reading, such as 1 or 255, lights the lamp; on a failed read Value keeps
            // its last state.
            Value = readResult.Value != 0;
            return true;
        }
    }
}
