using Siemens.VirtualPlatform.Middleware.Interfaces;

namespace Siemens.VirtualPlatform.Middleware.VMxIOMCPViewlet
{
    /// <summary>
    /// Tells whether the host cycles job lists: from the first UPDATE_JOBLIST on, input changes wait
    /// in the job list for the next one; unloading or stopping the middleware ends that.
    /// </summary>
    public class VMxIOMCPStateDesk : IVCEventListener
    {
        public bool JobListTransferRequired { get; private set; }

        public void OnVCEvent(object sender, IVMxEventArgsV1 args)
        {
            switch (args?.Event?.EventType)
            {
                case VMxEventTypeEnum.UPDATE_JOBLIST:
                    JobListTransferRequired = true;
                    break;

                case VMxEventTypeEnum.PROJECT_UNLOADED:
                case VMxEventTypeEnum.VCACCELEVENT_STOP_MIDDLEWARE:
                    JobListTransferRequired = false;
                    break;
            }
        }
    }
}
