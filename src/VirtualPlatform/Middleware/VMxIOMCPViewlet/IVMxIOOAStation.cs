using Siemens.VirtualCommisioning.Utilities;
using Siemens.VirtualPlatform.Middleware.Interfaces;

namespace Siemens.VirtualPlatform.Middleware.VMxIOMCPViewlet
{
    /// <summary>
    /// The panel's access to the controller: addresses, values and the panel's job list.
    /// </summary>
    public interface IVMxIOOAStation
    {
        IVCResult<IVMxOAElementIdentityV1> GetElementIdentity(string adress);
        IVCResult<ulong> ReadValue(IVMxOAElementIdentityV1 identity);
        bool WriteValue(IVMxOAElementIdentityV1 identity, ulong value);
        bool AddWriteJob(IVMxOAElementIdentityV1 identity, ulong value);
        bool TransferJobList();
    }
}
