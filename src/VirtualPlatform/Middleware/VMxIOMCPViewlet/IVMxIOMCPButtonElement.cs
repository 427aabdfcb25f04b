/*
 * A key's input element whose bool Value is written as 0 or 1.
 */
namespace Siemens.VirtualPlatform.Middleware.VMxIOMCPViewlet
{
    public interface IVMxIOMCPButtonElement : IVMxIOMCPInputElement
    {
        bool Value { get; set; }
    }
}
