/*
 * The key switch's input element; its byte Value is written unchanged to its input byte.
 */
namespace Siemens.VirtualPlatform.Middleware.VMxIOMCPViewlet
{
    public interface IVMxIOMCPKeySwitchElement : IVMxIOMCPInputElement
    {
        byte Value { get; set; }
    }
}
