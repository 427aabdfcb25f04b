// Stand-in for the virtual machine tool controller behind the middleware: a PLC process image of
// 256 input and 256 output bytes, reached through the host's data dictionary, job list and
// changed-driven read services, and the panel type set in the controller.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Siemens.VirtualCommisioning.Utilities;
using Siemens.VirtualPlatform.Middleware.Interfaces;
using Siemens.VirtualPlatform.Middleware.Interfaces.Internal;

namespace Stubs
{
    public class StandInController : IVMxOADataDictionaryAccessServiceV1, IVMxOACommandServiceV1,
        IMWChangedDrivenReadService, IMWOACommService, IMWOAStation
    {
        private const string CatalogName = "PLC";

        // I112.0 and Q112.0 are bits, IB117 and QB117 bytes.
        private static readonly Regex AddressPattern = new Regex(@"^(I|Q)(?:(\d{1,3})\.([0-7])|B(\d{1,3}))$");

        private readonly byte[] _inputs = new byte[256];
        private readonly byte[] _outputs = new byte[256];
        private readonly Dictionary<string, JobList> _jobLists = new Dictionary<string, JobList>();
        private readonly Dictionary<string, int> _dictIds = new Dictionary<string, int>();

        // Per participant: each monitored symbol with the value it saw last.
        private readonly Dictionary<int, Dictionary<string, ulong>> _participants = new Dictionary<int, Dictionary<string, ulong>>();
        private int _nextParticipantId;

        /// <summary>
        /// The panel type set in the controller; unset until something sets it.
        /// </summary>
        public byte? MCPType { get; set; }

        public IMWOAStation OAStation => this;

        public IVCResult<byte> GetMCPType()
        {
            return MCPType.HasValue ? new VCResult<byte>(MCPType.Value, true) : new VCResult<byte>();
        }

        public IVCResult<IVMxOAElementIdentityV1> GetElementIdentity(string adress)
        {
            if (Resolve(adress, out _, out _) == null)
            {
                return new VCResult<IVMxOAElementIdentityV1>();
            }

            return new VCResult<IVMxOAElementIdentityV1>(new ElementIdentity(adress), true);
        }

        public IVCResult<ulong> ReadValue(IVMxOAElementIdentityV1 identity)
        {
            byte[] image = Resolve(identity, out int index, out int bit);
            if (image == null)
            {
                return new VCResult<ulong>();
            }

            return new VCResult<ulong>(bit < 0 ? image[index] : (ulong)((image[index] >> bit) & 1), true);
        }

        /// <summary>
        /// Bits take 0 or 1, bytes 0 to 255.
        /// </summary>
        public bool WriteValue(IVMxOAElementIdentityV1 identity, ulong value)
        {
            byte[] image = Resolve(identity, out int index, out int bit);
            if (image == null || value > (bit < 0 ? byte.MaxValue : 1UL))
            {
                return false;
            }

            if (bit < 0)
            {
                image[index] = (byte)value;
            }
            else
            {
                image[index] = (byte)(value == 1 ? image[index] | (1 << bit) : image[index] & ~(1 << bit));
            }

            return true;
        }

        public bool CreateJobList(string name, ulong byteSize)
        {
            if (_jobLists.ContainsKey(name))
            {
                return false;
            }

            _jobLists[name] = new JobList { ByteSize = byteSize };
            return true;
        }

        /// <summary>
        /// A write job takes 8 bytes plus its symbol's length; one that would pass the list's size fails.
        /// </summary>
        public bool AddWriteJob(string name, IVMxOAElementIdentityV1 identity, ulong value)
        {
            if (!_jobLists.TryGetValue(name, out JobList jobList) || identity?.SymbolName == null)
            {
                return false;
            }

            ulong jobSize = 8 + (ulong)identity.SymbolName.Length;
            if (jobList.UsedBytes + jobSize > jobList.ByteSize)
            {
                return false;
            }

            jobList.UsedBytes += jobSize;
            jobList.Jobs.Add(new KeyValuePair<IVMxOAElementIdentityV1, ulong>(identity, value));
            return true;
        }

        /// <summary>
        /// Applies the jobs in order and empties the list; false when it doesn't exist or a job fails.
        /// </summary>
        public bool ExecuteJobList(string name)
        {
            if (!_jobLists.TryGetValue(name, out JobList jobList))
            {
                return false;
            }

            bool written = true;
            foreach (KeyValuePair<IVMxOAElementIdentityV1, ulong> job in jobList.Jobs)
            {
                written &= WriteValue(job.Key, job.Value);
            }

            jobList.Jobs.Clear();
            jobList.UsedBytes = 0;
            return written;
        }

        public bool DeleteJobList(string name)
        {
            return _jobLists.Remove(name);
        }

        public IVCResult<int> RegisterMonitoringElements(string catalogName, List<string> symbolNames)
        {
            if (catalogName != CatalogName || symbolNames == null || symbolNames.Any(symbol => Resolve(symbol, out _, out _) == null))
            {
                return new VCResult<int>();
            }

            _participants[_nextParticipantId] = symbolNames.Distinct().ToDictionary(symbol => symbol, ReadSymbol);
            return new VCResult<int>(_nextParticipantId++, true);
        }

        /// <summary>
        /// A symbol keeps the dictionary id it got first.
        /// </summary>
        public IVCResult<int> GetMonitoringDictID(string catalogName, string symbolName)
        {
            if (catalogName != CatalogName || Resolve(symbolName, out _, out _) == null)
            {
                return new VCResult<int>();
            }

            if (!_dictIds.TryGetValue(symbolName, out int dictId))
            {
                dictId = _dictIds.Count;
                _dictIds[symbolName] = dictId;
            }

            return new VCResult<int>(dictId, true);
        }

        /// <summary>
        /// The ids of the participant's symbols whose value differs from what it saw at its last call
        /// or at registering; empty for an unknown participant.
        /// </summary>
        public IList<int> GetChangedDictIDs(int participantId)
        {
            List<int> changedDictIds = new List<int>();
            if (!_participants.TryGetValue(participantId, out Dictionary<string, ulong> seenValues))
            {
                return changedDictIds;
            }

            foreach (string symbol in seenValues.Keys.ToList())
            {
                ulong value = ReadSymbol(symbol);
                if (value != seenValues[symbol])
                {
                    seenValues[symbol] = value;
                    changedDictIds.Add(GetMonitoringDictID(CatalogName, symbol).Value);
                }
            }

            return changedDictIds;
        }

        public bool UnregisterMonitoringDictIDs(int participantId)
        {
            return _participants.Remove(participantId);
        }

        private ulong ReadSymbol(string symbol)
        {
            return ReadValue(new ElementIdentity(symbol)).Value;
        }

        private byte[] Resolve(IVMxOAElementIdentityV1 identity, out int index, out int bit)
        {
            index = bit = -1;
            return identity?.CatalogName == CatalogName ? Resolve(identity.SymbolName, out index, out bit) : null;
        }

        /// <summary>
        /// The process image that holds the address, with the byte index and the bit (-1 for a byte).
        /// </summary>
        private byte[] Resolve(string address, out int index, out int bit)
        {
            index = bit = -1;
            Match match = address == null ? Match.Empty : AddressPattern.Match(address);
            if (!match.Success)
            {
                return null;
            }

            index = int.Parse(match.Groups[2].Success ? match.Groups[2].Value : match.Groups[4].Value);
            bit = match.Groups[3].Success ? int.Parse(match.Groups[3].Value) : -1;
            if (index >= 256)
            {
                return null;
            }

            return match.Groups[1].Value == "I" ? _inputs : _outputs;
        }

        private class ElementIdentity : IVMxOAElementIdentityV1
        {
            public ElementIdentity(string symbolName)
            {
                SymbolName = symbolName;
            }

            public string CatalogName => StandInController.CatalogName;
            public string SymbolName { get; }
        }

        private class JobList
        {
            public ulong ByteSize;
            public ulong UsedBytes;
            public readonly List<KeyValuePair<IVMxOAElementIdentityV1, ulong>> Jobs = new List<KeyValuePair<IVMxOAElementIdentityV1, ulong>>();
        }
    }
}
