// Stand-in for the middleware host's contract with its viewlets: the interfaces and enums that the
// viewlet calls, with the called members only.
using System.Windows.Media;
using Siemens.VirtualCommisioning.Utilities;

namespace Siemens.VirtualPlatform.Middleware.Interfaces
{
    public interface IMWViewlet
    {
        string Name { get; }
        string WindowTitle { get; }
        Visual Visual { get; }
        bool Load(string projectFilePath);
        bool Save(string projectFilePath);
        bool UpdateViewletSize(double Width, double Height);
    }

    public interface IVCEventListener
    {
        void OnVCEvent(object sender, IVMxEventArgsV1 args);
    }

    public interface IVMxEventArgsV1
    {
        IVMxEventV1 Event { get; }
    }

    public interface IVMxEventV1
    {
        VMxEventTypeEnum EventType { get; }
        uint LParam { get; }
    }

    public enum VMxEventTypeEnum
    {
        PROJECT_LOADED,
        PROJECT_OPENED_SUCCESSFULLY,
        PROJECT_UNLOADED,
        VCP_ACTIVATE_VIEWLETS,
        VCP_SAVE_BEGIN,
        STATE_CHANGE,
        UPDATE_JOBLIST,
        ChannelVc2IoReadRequested,
        VCACCELEVENT_STOP_MIDDLEWARE
    }

    public enum VMxStateChangeEnum
    {
        STATE_CHANGE_NONE,
        STATE_CHANGE_FIRST_COLD_RUNUP_OP2,
        STATE_CHANGE_FIRST_RUNUP_OP2,
        STATE_CHANGE_ALARM_RUNUP_OP2,
        STATE_CHANGE_RUN_OP2,
        STATE_CHANGE_STOP_OP2,
        STATE_CHANGE_COLD_RESTART_OP2
    }

    public interface IVMxOAElementIdentityV1
    {
        string CatalogName { get; }
        string SymbolName { get; }
    }

    public interface IVMxOADataDictionaryAccessServiceV1
    {
        IVCResult<IVMxOAElementIdentityV1> GetElementIdentity(string adress);
        IVCResult<ulong> ReadValue(IVMxOAElementIdentityV1 identity);
        bool WriteValue(IVMxOAElementIdentityV1 identity, ulong value);
    }

    public interface IVMxOACommandServiceV1
    {
        bool CreateJobList(string name, ulong byteSize);
        bool AddWriteJob(string name, IVMxOAElementIdentityV1 identity, ulong value);
        bool ExecuteJobList(string name);
        bool DeleteJobList(string name);
    }
}

namespace Siemens.VirtualPlatform.Middleware.Interfaces.Internal
{
    using System.Collections.Generic;

    public interface IMWServiceProvider
    {
        IMWProjectService ProjectService { get; }
        IMWOACommService OACommService { get; }
        IMWChangedDrivenReadService ChangedDrivenReadService { get; }
        IVMxOADataDictionaryAccessServiceV1 DataDictionaryAccessService { get; }
        IVMxOACommandServiceV1 OACommandService { get; }
        IMWBackendServiceProvider BackendServiceProvider { get; }
    }

    public interface IMWProjectService
    {
        IVCResult<string> ReadMCPTypeFromVCP(string projectFilePath);
        bool SetMCPTypeToVCP(string projectFilePath, string mcpType);
        string GetProjectFilePath();
        string GetShadowProjectFilePath();
    }

    public interface IMWOACommService
    {
        IMWOAStation OAStation { get; }
    }

    public interface IMWOAStation
    {
        IVCResult<byte> GetMCPType();
    }

    public interface IMWBackendServiceProvider
    {
        IMWSchedulingService SchedulingService { get; }
    }

    public interface IMWSchedulingService
    {
        bool IsRunning { get; }
    }

    public interface IMWChangedDrivenReadService
    {
        IVCResult<int> RegisterMonitoringElements(string catalogName, List<string> symbolNames);
        IVCResult<int> GetMonitoringDictID(string catalogName, string symbolName);
        IList<int> GetChangedDictIDs(int participantId);
        bool UnregisterMonitoringDictIDs(int participantId);
    }
}
