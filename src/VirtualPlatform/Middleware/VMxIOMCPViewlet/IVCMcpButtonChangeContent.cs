using Siemens.VirtualPlatform.Common.VMxIOMCPViewlet;

namespace Siemens.VirtualPlatform.Middleware.VMxIOMCPViewlet
{
    /// <summary>
    /// A panel key whose default look a custom panel can change.
    /// </summary>
    public interface IVCMcpButtonChangeContent
    {
        VMxIOMCPElementIdentityEnum Identity { get; }
        bool ChangeButtonContent(VMxIOMCPButtonContentData contentData);
    }
}
