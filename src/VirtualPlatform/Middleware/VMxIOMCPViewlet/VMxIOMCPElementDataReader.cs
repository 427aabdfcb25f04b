/*
 * Loads the custom panel file and checks all of it first. Only then does it copy the key texts
 * into the shared VMxIOMCPButtonsCustomContent and record the base type. A rejected file changes
 * neither, so earlier texts and the last accepted base type stay. Accepted texts are added on top
 * of those already held; entries from an earlier file are not removed here.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using Siemens.SAF.Libraries.Infrastructure.BTrace;
using Siemens.VirtualCommisioning.Utilities;
using Siemens.VirtualPlatform.Common.VMxIOMCPViewlet;

namespace Siemens.VirtualPlatform.Middleware.VMxIOMCPViewlet
{
    /// <summary>
    /// Reads the custom panel from CustomMCP.xml in the viewlet's data folder:
    /// &lt;CustomMCP BaseType="TURNING"&gt;&lt;Button Identity="KEY_T1" Text="Coolant"/&gt;&lt;/CustomMCP&gt;
    /// </summary>
    public class VMxIOMCPElementDataReader
    {
        private const string CustomMCPFileName = "CustomMCP.xml";
        private readonly VMxIOMCPButtonsCustomContent _buttonsCustomContent;
        /// <summary>
        /// Milling until a file is accepted; after that, the base type of the last accepted file.
        /// </summary>
        private VMxIOMCPTypesEnum _currentBaseMcpType = VMxIOMCPTypesEnum.MILLING;

        public VMxIOMCPElementDataReader(VMxIOMCPButtonsCustomContent buttonsCustomContent)
        {
            _buttonsCustomContent = buttonsCustomContent;
        }

        /// <summary>
        /// The base type of the last file read, milling before any.
        /// </summary>
        public VMxIOMCPTypesEnum GetCurrentBaseMcpType()
        {
            return _currentBaseMcpType;
        }

        /// <summary>
        /// Fills the keys' texts only when the whole file is good: false for a missing or bad file,
        /// an unknown base type or an unknown identity.
        /// </summary>
        public bool ReadDataAndFill()
        {
            // The file is looked up in the viewlet folder under the user's local application data,
            // as ...\VMxIOMCPViewlet\CustomMCP.xml.
            string filePath = Path.Combine(VMxIOMCPPathHelper.GetLocalUserMCPViewletDataDirPath(), CustomMCPFileName);
            if (!File.Exists(filePath))
            {
                VCTracer.Text(SLBTraceLevelProvider.Err(), "Can't find {0}!", filePath);
                return false;
            }

            XElement customMcp;
            try
            {
                // A malformed document throws XmlException, which is caught below; other
                // exceptions, such as an I/O failure, are not caught here and reach the caller.
                customMcp = XElement.Load(filePath);
            }
            catch (XmlException e)
            {
                VCTracer.Text(SLBTraceLevelProvider.Err(), "Can't read {0}! Exception: {1}", filePath, e.ToString());
                return false;
            }

            // The root must be named CustomMCP with no namespace, and BaseType must be a member
            // name; a missing attribute casts to null, which TryParseName rejects.
            if (customMcp.Name != "CustomMCP" || !TryParseName((string)customMcp.Attribute("BaseType"), out VMxIOMCPTypesEnum baseType))
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), "Unknown custom mcp base type!");
                return false;
            }

            // Entries are collected in a local map first, so a bad Button later in the file leaves
            // the shared content untouched.
            Dictionary<VMxIOMCPElementIdentityEnum, VMxIOMCPButtonContentData> buttonContentData =
                new Dictionary<VMxIOMCPElementIdentityEnum, VMxIOMCPButtonContentData>();
            foreach (XElement button in customMcp.Elements("Button"))
            {
                string identityName = (string)button.Attribute("Identity");
                // None is rejected because it names no element; Identity="3" also fails, because
                // only names are taken.
                if (!TryParseName(identityName, out VMxIOMCPElementIdentityEnum identity) || identity == VMxIOMCPElementIdentityEnum.None)
                {
                    VCTracer.Text(SLBTraceLevelProvider.Err(), "Unknown identity {0}!", identityName);
                    return false;
                }

                // If an identity repeats, the last entry wins; a missing Text attribute gives a
                // null Text.
                buttonContentData[identity] = new VMxIOMCPButtonContentData { Text = (string)button.Attribute("Text") };
            }

            foreach (KeyValuePair<VMxIOMCPElementIdentityEnum, VMxIOMCPButtonContentData> entry in buttonContentData)
            {
                _buttonsCustomContent.SetButtonContentData(entry.Key, entry.Value);
            }

            // The base type is recorded last, only after every Button has passed.
            _currentBaseMcpType = baseType;
            return true;
        }

        /// <summary>
        /// Takes a member's name only, not a number.
        /// </summary>
        private static bool TryParseName<T>(string name, out T value) where T : struct
        {
            // Assigned first so that the out value is defined on every return path.
            value = default(T);
            // Enum.IsDefined with a string matches member names only and is case-sensitive, so
            // "jog" and "1" fail, although Enum.Parse alone would accept a number.
            if (name == null || !Enum.IsDefined(typeof(T), name))
            {
                return false;
            }

            value = (T)Enum.Parse(typeof(T), name);
            return true;
        }
    }
}
