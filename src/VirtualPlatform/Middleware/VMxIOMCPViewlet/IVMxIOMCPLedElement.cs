namespace Siemens.VirtualPlatform.Middleware.VMxIOMCPViewlet
{
    /// <summary>
    /// A lamp that shows a PLC output bit.
    /// </summary>
    public interface IVMxIOMCPLedElement : IVMxIOMCPElement
    {
        bool Value { get; set; }
        bool ReadValueFromOA();
    }
}
