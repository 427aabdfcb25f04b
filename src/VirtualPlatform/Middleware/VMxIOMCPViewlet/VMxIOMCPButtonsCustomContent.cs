/*
 * Holds each key's custom text, which VMxIOMCPElementDataReader fills from a file, and the panel
 * type. GetButtonContentData gives null for a key without an entry, and
 * VCMcpButton.ChangeButtonContent then returns false and keeps the default look.
 */
using System.Collections.Generic;
using Siemens.VirtualPlatform.Common.VMxIOMCPViewlet;

namespace Siemens.VirtualPlatform.Middleware.VMxIOMCPViewlet
{
    /// <summary>
    /// The panel type held and the keys' custom content, filled by the element data reader.
    /// </summary>
    public class VMxIOMCPButtonsCustomContent : IVMxIOMCPButtonCustomContent
    {
        private readonly Dictionary<VMxIOMCPElementIdentityEnum, VMxIOMCPButtonContentData> _buttonContentData =
            new Dictionary<VMxIOMCPElementIdentityEnum, VMxIOMCPButtonContentData>();

        public VMxIOMCPTypesEnum MCPType { get; set; } = VMxIOMCPTypesEnum.MILLING;

        public VMxIOMCPButtonContentData GetButtonContentData(VMxIOMCPElementIdentityEnum identity)
        {
            // On a miss, TryGetValue leaves contentData null, which is the null the interface
            // promises.
            _buttonContentData.TryGetValue(identity, out VMxIOMCPButtonContentData contentData);
            return contentData;
        }

        public void SetButtonContentData(VMxIOMCPElementIdentityEnum identity, VMxIOMCPButtonContentData contentData)
        {
            // The indexer replaces an existing entry for the same key instead of throwing on a
            // duplicate.
            _buttonContentData[identity] = contentData;
        }

        public void ClearAllButtonContentData()
        {
            _buttonContentData.Clear();
        }
    }
}
