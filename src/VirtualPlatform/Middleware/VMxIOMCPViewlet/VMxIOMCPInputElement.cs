/*
 * Input elements turn their typed Value into the ulong the controller takes. They write it either
 * at once with WriteValueToOA or, through VMxIOMCPElementManager, as a write job built from
 * OAValue. Three concrete kinds share this code: keys as bool, and the override switches and the
 * key switch as byte.
 */
using System;
using Siemens.SAF.Libraries.Infrastructure.BTrace;
using Siemens.VirtualCommisioning.Utilities;
using Siemens.VirtualPlatform.Common.VMxIOMCPViewlet;

namespace Siemens.VirtualPlatform.Middleware.VMxIOMCPViewlet
{
    /// <summary>
    /// An element written to a PLC input: a bool as 0 or 1, a byte as it is.
    /// </summary>
    public abstract class VMxIOMCPInputElement<T> : VMxIOMCPElement<T>, IVMxIOMCPInputElement
    {
        protected VMxIOMCPInputElement(VMxIOMCPElementIdentityEnum id, string adress) : base(id, adress)
        {
        }

        public ulong OAValue
        {
            // Convert.ToUInt64 maps false to 0 and true to 1 and widens a byte, so switch position
            // 7 becomes 7.
            get { return Convert.ToUInt64(Value); }
        }

        public bool WriteValueToOA()
        {
            // AssignIdentity has not succeeded yet, so no write is attempted.
            if (OAElementIdentity == null)
            {
                VCTracer.Text(SLBTraceLevelProvider.Err(), "No identity for adress {0}!", Adress);
                return false;
            }

            // This goes through WriteValue at once, not through the job list that AddWriteJob
            // fills.
            if (!OAStation.WriteValue(OAElementIdentity, OAValue))
            {
                VCTracer.Text(SLBTraceLevelProvider.Err(), "Can't write adress {0}!", Adress);
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// A key at an input bit, such as I112.0 for JOG in the container; true is written as 1.
    /// </summary>
    public class VMxIOMCPButtonElement : VMxIOMCPInputElement<bool>, IVMxIOMCPButtonElement
    {
        public VMxIOMCPButtonElement(VMxIOMCPElementIdentityEnum id, string adress) : base(id, adress)
        {
        }
    }

    /// <summary>
    /// An override switch at an input byte, IB117 or IB118 in the container.
    /// </summary>
    public class VMxIOMCPRotarySwitchElement : VMxIOMCPInputElement<byte>, IVMxIOMCPRotarySwitchElement
    {
        public VMxIOMCPRotarySwitchElement(VMxIOMCPElementIdentityEnum id, string adress) : base(id, adress)
        {
        }
    }

    /// <summary>
    /// The key switch, at IB119 in the container, which its control sets to a position from 0 to 3.
    /// </summary>
    public class VMxIOMCPKeySwitchElement : VMxIOMCPInputElement<byte>, IVMxIOMCPKeySwitchElement
    {
        public VMxIOMCPKeySwitchElement(VMxIOMCPElementIdentityEnum id, string adress) : base(id, adress)
        {
        }
    }
}
