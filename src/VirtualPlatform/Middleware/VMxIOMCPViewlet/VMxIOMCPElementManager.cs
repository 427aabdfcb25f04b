using Siemens.SAF.Libraries.Infrastructure.BTrace;
using Siemens.VirtualCommisioning.Utilities;

namespace Siemens.VirtualPlatform.Middleware.VMxIOMCPViewlet
{
    /// <summary>
    /// Journals input changes as write jobs in the OA station's job list and transfers them together.
    /// </summary>
    public class VMxIOMCPElementManager
    {
        private readonly VMxIOOAStation _oaStation;

        public VMxIOMCPElementManager(VMxIOOAStation oaStation)
        {
            _oaStation = oaStation;
        }

        /// <summary>
        /// Takes the element's value as it is now; false for no element, no identity or no room.
        /// </summary>
        public bool AddChangedElement(IVMxIOMCPInputElement element)
        {
            if (element?.OAElementIdentity == null)
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), "Can't access input element identity!");
                return false;
            }

            if (!_oaStation.AddWriteJob(element.OAElementIdentity, element.OAValue))
            {
                VCTracer.Text(SLBTraceLevelProvider.Err(), "Can't add write job for adress {0}!", element.Adress);
                return false;
            }

            return true;
        }

        public bool WriteChangedInputValuesAndClearJournal()
        {
            if (!_oaStation.TransferJobList())
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), "Can't transfer job list!");
                return false;
            }

            return true;
        }
    }
}
