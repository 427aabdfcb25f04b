// Stand-in for the middleware host: it hands out the controller, the project service and a
// scheduling service, runs dispatched actions at once, and gives event args to send events with.
using System;
using Siemens.VirtualCommisioning.Utilities.Interfaces;
using Siemens.VirtualPlatform.Middleware.Interfaces;
using Siemens.VirtualPlatform.Middleware.Interfaces.Internal;

namespace Stubs
{
    public class StandInHost : IMWServiceProvider, IMWBackendServiceProvider
    {
        public StandInHost(string projectFilePath, string shadowProjectFilePath)
        {
            ProjectService = new StandInProjectService(projectFilePath, shadowProjectFilePath);
            ChangedDrivenReadService = Controller;
        }

        public StandInController Controller { get; } = new StandInController();
        public StandInSchedulingService SchedulingService { get; } = new StandInSchedulingService();

        public IMWProjectService ProjectService { get; }
        public IMWOACommService OACommService => Controller;
        public IMWChangedDrivenReadService ChangedDrivenReadService { get; set; }
        public IVMxOADataDictionaryAccessServiceV1 DataDictionaryAccessService => Controller;
        public IVMxOACommandServiceV1 OACommandService => Controller;
        public IMWBackendServiceProvider BackendServiceProvider => this;
        IMWSchedulingService IMWBackendServiceProvider.SchedulingService => SchedulingService;
    }

    public class StandInSchedulingService : IMWSchedulingService
    {
        public bool IsRunning { get; set; }
    }

    public class StandInDispatcher : IVCDispatcher
    {
        public void Invoke(Action action)
        {
            action();
        }
    }

    public class StandInEventArgs : IVMxEventArgsV1, IVMxEventV1
    {
        public StandInEventArgs(VMxEventTypeEnum eventType, uint lParam = 0)
        {
            EventType = eventType;
            LParam = lParam;
        }

        public IVMxEventV1 Event => this;
        public VMxEventTypeEnum EventType { get; }
        public uint LParam { get; }
    }
}
