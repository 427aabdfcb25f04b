/*
 * Declares a contract to register and unregister LED elements, each reporting success as a bool,
 * and to check LEDs when an IVMxEventArgsV1 event arrives.
 */
using Siemens.VirtualCommisioning.Utilities;
using Siemens.VirtualPlatform.Middleware.Interfaces;

using Siemens.VirtualPlatform.Common.VMxIOMCPViewlet;
using Siemens.SAF.Libraries.Infrastructure.BTrace;

namespace Siemens.VirtualPlatform.Middleware.VMxIOMCPViewlet
{
    public interface IVMxIOMCPElementComparator
    {
        bool RegisterLedElemenets();
        bool UnregisterLedElemenets();
        void CheckLedsOnVCEvent(IVMxEventArgsV1 args);
    }
}
