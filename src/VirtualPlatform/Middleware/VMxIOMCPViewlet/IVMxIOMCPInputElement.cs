namespace Siemens.VirtualPlatform.Middleware.VMxIOMCPViewlet
{
    /// <summary>
    /// An element the panel writes to a PLC input; OAValue is its value as the controller takes it.
    /// </summary>
    public interface IVMxIOMCPInputElement : IVMxIOMCPElement
    {
        ulong OAValue { get; }
        bool WriteValueToOA();
    }
}
