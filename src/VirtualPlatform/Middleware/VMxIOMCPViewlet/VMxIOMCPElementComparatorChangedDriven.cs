/*
 * Refreshes LED output elements by reading only the values that a changed-driven read service
 * reports as changed. RegisterLedElemenets assigns each element its identity and requires all
 * elements to share one catalog name. It then registers their symbol names with the service, keeps
 * the returned participant id, and maps each monitoring dictionary id back to the element's
 * container key. On each ChannelVc2IoReadRequested event the service is asked for changed ids,
 * which are translated through that map so each matching element reads its own value.
 * UnregisterLedElemenets must follow registration; it releases the participant and clears the map.
 */
using System;
using System.Collections.Generic;
using Siemens.SAF.Libraries.Infrastructure.BTrace;
using Siemens.VirtualCommisioning.Utilities;
using Siemens.VirtualPlatform.Common.VMxIOMCPViewlet;
using Siemens.VirtualPlatform.Middleware.Interfaces;
using Siemens.VirtualPlatform.Middleware.Interfaces.Internal;

namespace Siemens.VirtualPlatform.Middleware.VMxIOMCPViewlet
{
    internal class VMxIOMCPElementComparatorChangedDriven : IVMxIOMCPElementComparator
    {
        private readonly IMWChangedDrivenReadService _changedDrivenReadService;
        private readonly IVMxIOMCPElementContainer _mcpElementContainer;
        /// <summary>
        /// Holds -1 while nothing is registered. Registration sets it from the service result,
        /// unregistering resets it, and every service query checks it first.
        /// </summary>
        private int _participantId = -1;

        /// <summary>
        /// Keys are monitoring dictionary ids returned by the service and values are keys of the
        /// output element container. Registration fills it and unregistering clears it.
        /// </summary>
        private readonly Dictionary<int, VMxIOMCPElementIdentityEnum> _mcpOutputElementAccessDict =
            new Dictionary<int, VMxIOMCPElementIdentityEnum>();

        public VMxIOMCPElementComparatorChangedDriven(IMWChangedDrivenReadService changedDrivenReadService,
            IVMxIOMCPElementContainer mcpElementContainer)
        {
            _changedDrivenReadService = changedDrivenReadService;
            _mcpElementContainer = mcpElementContainer;
        }

        /// <summary>
        /// Only ChannelVc2IoReadRequested starts a read; all other event types are ignored, and the
        /// read's boolean result is not passed on.
        /// </summary>
        public void CheckLedsOnVCEvent(IVMxEventArgsV1 args)
        {
            switch (args.Event.EventType)
            {
                case VMxEventTypeEnum.ChannelVc2IoReadRequested:
                    CheckAndReadChangedElementValues();
                    break;
            }
        }

        public bool RegisterLedElemenets()
        {
            if (_mcpElementContainer?.McpOutputElementContainer == null)
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), $"Can't access output element container!");
                return false;
            }

            if (_changedDrivenReadService == null)
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), $"Can't access changed driven read service!");
                return false;
            }

            // The symbol list and the identity list are built in step, so index i of one belongs
            // to index i of the other; the dictionary loop below depends on this pairing.
            List<string> symbolNameList = new List<string>();
            List<VMxIOMCPElementIdentityEnum> mcpElemntIdentityList = new List<VMxIOMCPElementIdentityEnum>();
            List<string> catalogNameList = new List<string>();

            foreach (KeyValuePair<VMxIOMCPElementIdentityEnum, IVMxIOMCPLedElement> mcpElement in _mcpElementContainer
                .McpOutputElementContainer)
            {
                // Any element that fails here aborts the whole registration before the service is
                // called, so nothing is registered yet.
                if (!mcpElement.Value.AssignIdentity())
                {
                    VCTracer.Text(SLBTraceLevelProvider.Err(), "Can't assign identity for adress {0}",
                        mcpElement.Value.Adress.ToString());
                    return false;
                }

                if (string.IsNullOrWhiteSpace(mcpElement.Value.OAElementIdentity?.CatalogName) ||
                    string.IsNullOrWhiteSpace(mcpElement.Value.OAElementIdentity?.SymbolName))
                {
                    VCTracer.Text(SLBTraceLevelProvider.Err(), "Can't read identity for adress {0}",
                        mcpElement.Value.Adress.ToString());
                    return false;
                }

                // Only distinct catalog names are collected, which makes the single-catalog check
                // below possible.
                if (!catalogNameList.Contains(mcpElement.Value.OAElementIdentity.CatalogName))
                {
                    catalogNameList.Add(mcpElement.Value.OAElementIdentity.CatalogName);
                }

                symbolNameList.Add(mcpElement.Value.OAElementIdentity.SymbolName);
                mcpElemntIdentityList.Add(mcpElement.Key);
            }

            // Exactly one catalog is accepted. An empty container gives a count of 0, and catalogs
            // A, A, B give a count of 2; both return false without a trace.
            if (catalogNameList.Count != 1)
            {
                return false;
            }

            string catalogName = catalogNameList[0];
            IVCResult<int> registerRes = _changedDrivenReadService.RegisterMonitoringElements(catalogName, symbolNameList);

            if (!registerRes.Succeeded)
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), $"Can't register monitoring element");
                return false;
            }

            // This id identifies the registration in every later query and unregister call.
            _participantId = registerRes.Value;

            // A failure part way through returns false, but the participant stays registered and
            // any entries already added remain.
            for (int i = 0; i < symbolNameList.Count; i++)
            {
                IVCResult<int> monitorDictIdRes = _changedDrivenReadService.GetMonitoringDictID(catalogName, symbolNameList[i]);

                if (!monitorDictIdRes.Succeeded)
                {
                    VCTracer.Trace(SLBTraceLevelProvider.Err(), $"Can't get monitoring element dicttionary id");
                    return false;
                }

                // Add throws ArgumentException when two symbols yield the same dictionary id, or
                // when registration is repeated without unregistering, because the earlier keys
                // are still present.
                try
                {
                    _mcpOutputElementAccessDict.Add(monitorDictIdRes.Value, mcpElemntIdentityList[i]);

                }
                catch (ArgumentNullException e)
                {
                    VCTracer.Text(SLBTraceLevelProvider.Err(), "Can't add entry to dictionary! Exception: {0}", e.ToString());
                    return false;
                }
                catch (ArgumentException e)
                {
                    VCTracer.Text(SLBTraceLevelProvider.Err(), "Can't add entry to dictionary! Exception: {0}", e.ToString());
                    return false;
                }

            }

            return true;
        }

        public bool UnregisterLedElemenets()
        {
            if (_changedDrivenReadService == null)
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), $"Can't access changed driven read service!");
                return false;
            }

            // Stops an unregister call before any registration has happened, and also a second
            // unregister in a row.
            if (_participantId < 0)
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), $"invalid participant id!");
                return false;
            }

            if (!_changedDrivenReadService.UnregisterMonitoringDictIDs(_participantId))
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), $"Can't unregister participant!");
                return false;
            }

            // Clearing the map and resetting the id lets a later RegisterLedElemenets start again
            // without duplicate keys.
            _mcpOutputElementAccessDict.Clear();
            _participantId = -1;

            return true;
        }

        /// <summary>
        /// Stops at the first element whose read fails, so any remaining changed elements are not
        /// read during this event.
        /// </summary>
        private bool CheckAndReadChangedElementValues()
        {
            if (_mcpElementContainer?.McpOutputElementContainer == null)
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), $"Can't access output element container!");
                return false;
            }

            IVCResult<List<VMxIOMCPElementIdentityEnum>> changedIdentitiesRes = GetChangedIdentities();
            if (!changedIdentitiesRes.Succeeded)
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), $"Can't get changed identities!");
                return false;
            }

            foreach (VMxIOMCPElementIdentityEnum changedIdentity in changedIdentitiesRes.Value)
            {
                // Identities that are not in the container are skipped silently instead of being
                // treated as errors.
                _mcpElementContainer.McpOutputElementContainer.TryGetValue(changedIdentity, out IVMxIOMCPLedElement element);
                if (element != null)
                {
                    if (!element.ReadValueFromOA())
                    {
                        VCTracer.Trace(SLBTraceLevelProvider.Err(), $"Can't access input element open value!");
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// A single unknown dictionary id discards the whole list instead of returning only part of
        /// it.
        /// </summary>
        private IVCResult<List<VMxIOMCPElementIdentityEnum>> GetChangedIdentities()
        {
            List<VMxIOMCPElementIdentityEnum> changedList = new List<VMxIOMCPElementIdentityEnum>();

            if (_changedDrivenReadService == null)
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), $"Can't access changed driven read service!");

                return new VCResult<List<VMxIOMCPElementIdentityEnum>>();
            }

            if (_participantId < 0)
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), $"invalid participant id!");

                return new VCResult<List<VMxIOMCPElementIdentityEnum>>();
            }

            // Only ids registered under this participant are reported, and an empty answer gives a
            // successful, empty list.
            IList<int> changesDictIds = _changedDrivenReadService.GetChangedDictIDs(_participantId);

            foreach (int dictId in changesDictIds)
            {
                if (!_mcpOutputElementAccessDict.TryGetValue(dictId, out VMxIOMCPElementIdentityEnum elementIdentity))
                {
                    VCTracer.Trace(SLBTraceLevelProvider.Err(), $"Can't get element value!");

                    return new VCResult<List<VMxIOMCPElementIdentityEnum>>();
                }

                changedList.Add(elementIdentity);
            }

            return new VCResult<List<VMxIOMCPElementIdentityEnum>>(changedList, true);
        }
    }
}
