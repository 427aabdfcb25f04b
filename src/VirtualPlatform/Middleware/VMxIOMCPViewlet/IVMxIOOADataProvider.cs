using Siemens.VirtualPlatform.Middleware.Interfaces;

namespace Siemens.VirtualPlatform.Middleware.VMxIOMCPViewlet
{
    public interface IVMxIOOADataProvider
    {
        IVMxOADataDictionaryAccessServiceV1 DataDictionaryAccessService { get; }
        IVMxOACommandServiceV1 OACommandService { get; }
        IVMxIOOAStation OAStation { get; }
    }

    /// <summary>
    /// Adds the name and size of the job list the OA station creates.
    /// </summary>
    public interface IVMxIOOAStationDataProvider : IVMxIOOADataProvider
    {
        string JobListName { get; }
        ulong JobListByteSize { get; }
    }
}
