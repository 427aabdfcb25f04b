/*
 * Forwards value reads and writes to the data dictionary service, and batches writes through a
 * named job list on the command service. Both services are taken from the data provider on every
 * access. When a service is missing, an error is traced and the call returns false or an empty
 * result rather than throwing. The job list calls expect this order: Initialize creates the list,
 * AddWriteJob queues writes, TransferJobList executes them, and Finalize deletes the list. All of
 * them use the provider's JobListName.
 */
using Siemens.SAF.Libraries.Infrastructure.BTrace;
using Siemens.VirtualCommisioning.Utilities;
using Siemens.VirtualPlatform.Middleware.Interfaces;

namespace Siemens.VirtualPlatform.Middleware.VMxIOMCPViewlet
{
    /// <summary>
    /// Reaches the controller through the services of its data provider, asked again on each call,
    /// so services the host hands out later are used.
    /// </summary>
    public class VMxIOOAStation : IVMxIOOAStation
    {
        private readonly IVMxIOOAStationDataProvider _dataProvider;

        public VMxIOOAStation(IVMxIOOAStationDataProvider dataProvider)
        {
            _dataProvider = dataProvider;
        }

        public bool Initialize()
        {
            // When the service is null, ?. skips the call, including its arguments, and gives a
            // null bool?. Comparing null with true yields false. This way a null provider also
            // ends in false instead of a NullReferenceException from JobListName.
            return CommandService?.CreateJobList(_dataProvider.JobListName, _dataProvider.JobListByteSize) == true;
        }

        public bool Finalize()
        {
            return CommandService?.DeleteJobList(_dataProvider.JobListName) == true;
        }

        public IVCResult<IVMxOAElementIdentityV1> GetElementIdentity(string adress)
        {
            // With no service, the caller gets a result built with the parameterless constructor,
            // never null.
            return DataDictionaryAccessService?.GetElementIdentity(adress) ?? new VCResult<IVMxOAElementIdentityV1>();
        }

        public IVCResult<ulong> ReadValue(IVMxOAElementIdentityV1 identity)
        {
            return DataDictionaryAccessService?.ReadValue(identity) ?? new VCResult<ulong>();
        }

        public bool WriteValue(IVMxOAElementIdentityV1 identity, ulong value)
        {
            // The same pattern as Initialize: a missing service turns into false.
            return DataDictionaryAccessService?.WriteValue(identity, value) == true;
        }

        public bool AddWriteJob(IVMxOAElementIdentityV1 identity, ulong value)
        {
            return CommandService?.AddWriteJob(_dataProvider.JobListName, identity, value) == true;
        }

        /// <summary>
        /// Executes the job list, which leaves it empty for the next changes.
        /// </summary>
        public bool TransferJobList()
        {
            return CommandService?.ExecuteJobList(_dataProvider.JobListName) == true;
        }

        /// <summary>
        /// This is read anew on each use and is not cached. A service the provider gains or loses
        /// later takes effect on the next call.
        /// </summary>
        private IVMxOADataDictionaryAccessServiceV1 DataDictionaryAccessService
        {
            get
            {
                // The ?. on _dataProvider makes a null provider look like a missing service, so it
                // is traced and reported the same way.
                IVMxOADataDictionaryAccessServiceV1 service = _dataProvider?.DataDictionaryAccessService;
                if (service == null)
                {
                    VCTracer.Trace(SLBTraceLevelProvider.Err(), "Can't access data dictionary access service!");
                }

                return service;
            }
        }

        private IVMxOACommandServiceV1 CommandService
        {
            get
            {
                // This follows the same null handling as DataDictionaryAccessService, with its own
                // trace text.
                IVMxOACommandServiceV1 service = _dataProvider?.OACommandService;
                if (service == null)
                {
                    VCTracer.Trace(SLBTraceLevelProvider.Err(), "Can't access oa command service!");
                }

                return service;
            }
        }
    }
}
