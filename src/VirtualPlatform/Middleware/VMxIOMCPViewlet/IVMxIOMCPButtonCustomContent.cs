using Siemens.VirtualPlatform.Common.VMxIOMCPViewlet;

namespace Siemens.VirtualPlatform.Middleware.VMxIOMCPViewlet
{
    public interface IVMxIOMCPButtonCustomContent
    {
        /// <summary>
        /// Null when the key has no custom content.
        /// </summary>
        VMxIOMCPButtonContentData GetButtonContentData(VMxIOMCPElementIdentityEnum identity);
    }
}
