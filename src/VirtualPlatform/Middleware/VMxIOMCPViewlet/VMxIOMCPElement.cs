/*
 * Base for panel elements: each holds an identity, a PLC address string and a typed Value whose
 * setter raises PropertyChanged for bound controls. Init must come before AssignIdentity, which
 * resolves the address through the station into an OA identity. Subclasses read or write only once
 * that identity is set.
 */
using Siemens.SAF.Libraries.Infrastructure.BTrace;
using Siemens.VirtualCommisioning.Utilities;
using Siemens.VirtualPlatform.Common.VMxIOMCPViewlet;
using Siemens.VirtualPlatform.Middleware.Interfaces;

namespace Siemens.VirtualPlatform.Middleware.VMxIOMCPViewlet
{
    /// <summary>
    /// Base of the panel elements. Setting Value tells bound controls, and writes nothing to the
    /// controller by itself.
    /// </summary>
    public abstract class VMxIOMCPElement<T> : VCPropertyChangedSource, IVMxIOMCPElement
    {
        private T _value;

        protected VMxIOMCPElement(VMxIOMCPElementIdentityEnum id, string adress)
        {
            ID = id;
            Adress = adress;
        }

        public VMxIOMCPElementIdentityEnum ID { get; }
        public string Adress { get; }
        public IVMxOAElementIdentityV1 OAElementIdentity { get; private set; }
        protected IVMxIOOAStation OAStation { get; private set; }

        public T Value
        {
            get { return _value; }

            set
            {
                // There is no equality check, so setting the same value again still notifies bound
                // views.
                _value = value;
                ChangedProperty(nameof(Value));
            }
        }

        public void Init(IVMxIOOAStation oaStation)
        {
            OAStation = oaStation;
        }

        public bool AssignIdentity()
        {
            // Init has not run yet, or it was given null.
            if (OAStation == null)
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), "Can't access oa station!");
                return false;
            }

            IVCResult<IVMxOAElementIdentityV1> identityResult = OAStation.GetElementIdentity(Adress);
            if (!identityResult.Succeeded)
            {
                VCTracer.Text(SLBTraceLevelProvider.Err(), "Can't resolve adress {0}!", Adress);
                return false;
            }

            // Set only on success, so a failed call leaves any identity resolved earlier in place.
            OAElementIdentity = identityResult.Value;
            return true;
        }
    }
}
