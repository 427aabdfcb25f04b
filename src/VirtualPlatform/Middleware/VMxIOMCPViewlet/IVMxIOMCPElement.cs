using Siemens.VirtualPlatform.Common.VMxIOMCPViewlet;
using Siemens.VirtualPlatform.Middleware.Interfaces;

namespace Siemens.VirtualPlatform.Middleware.VMxIOMCPViewlet
{
    /// <summary>
    /// A panel element at a PLC address. Its OA identity is resolved through the OA station it was
    /// handed by Init, and stays null until AssignIdentity succeeds.
    /// </summary>
    public interface IVMxIOMCPElement
    {
        VMxIOMCPElementIdentityEnum ID { get; }
        string Adress { get; }
        IVMxOAElementIdentityV1 OAElementIdentity { get; }
        void Init(IVMxIOOAStation oaStation);
        bool AssignIdentity();
    }
}
