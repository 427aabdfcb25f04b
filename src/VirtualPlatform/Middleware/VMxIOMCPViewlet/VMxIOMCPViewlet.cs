/*
 * Hosts the MCP viewlet: it builds the shared button content, element container, view model, WPF
 * wrapper and data reader, then decides which MCP type the wrapper shows. The type is read from
 * the project file on PROJECT_OPENED_SUCCESSFULLY and from the OA station on VCP_ACTIVATE_VIEWLETS
 * with LParam 1. On VCP_SAVE_BEGIN the OA station's type is written to the shadow project file,
 * and every other event goes to the view model. A byte of 0 to 3 selects milling, turning, GRP or
 * custom, and custom falls back to milling when its data cannot be read.
 */
using System;
using System.IO;
using System.Windows.Media;

using Siemens.VirtualCommisioning.Utilities;
using Siemens.VirtualCommisioning.Utilities.Interfaces;
using Siemens.VirtualPlatform.Common.VMxIOMCPViewlet;
using Siemens.VirtualPlatform.Middleware.Interfaces;
using Siemens.VirtualPlatform.Middleware.Interfaces.Internal;

using Siemens.VirtualPlatform.Middleware.VMxIOMCPViewlet;

namespace Siemens.VirtualPlatform.Middleware.VMxIOMCPViewlet
{
    public class VMxIOMCPViewlet : VCPropertyChangedSource, IMWViewlet, IVCEventListener
    {
        //interface MW, which will be accessed by external
        public string Name { get { return "VMxIOMCPViewletUI"; } }
        public string WindowTitle { get; } = "Siemens.Automation.Sinumerik.One.VMx.Open.MCP";
        public Visual Visual { get { return _visual; } }

        //internal usage
        private readonly VMxIOMCPViewletViewModel _vmxIOMCPViewletViewModel;
        private readonly VMxIOMCPElementContainer _vmxIOMCPElementContainer;
        private readonly VMxIOMCPWrapper _visual;
        private readonly IMWServiceProvider _serviceProvider;
        private VMxIOMCPElementDataReader _elementDataReader;
        /// <summary>
        /// Holds the current MCP type and custom button data; the container, view model and data
        /// reader all receive this same instance.
        /// </summary>
        private VMxIOMCPButtonsCustomContent _buttonsCustomContent;
        public VMxIOMCPViewlet(IMWServiceProvider vcServiceProvider, IVCDispatcher vCDispatcher)
        {
            // The shared content must exist first because the container, view model and reader are
            // built around it, and Init needs the view model's OAStation, so the view model must
            // be created before Init runs.
            _buttonsCustomContent = new VMxIOMCPButtonsCustomContent();
            _vmxIOMCPElementContainer = new VMxIOMCPElementContainer(_buttonsCustomContent);
            _vmxIOMCPViewletViewModel = new VMxIOMCPViewletViewModel(vcServiceProvider, _vmxIOMCPElementContainer, _buttonsCustomContent);
            _vmxIOMCPElementContainer.Init(_vmxIOMCPViewletViewModel.OAStation);
            _serviceProvider = vcServiceProvider;
            _visual = new VMxIOMCPWrapper(_vmxIOMCPViewletViewModel, vCDispatcher);

            _elementDataReader = new VMxIOMCPElementDataReader(_buttonsCustomContent);
        }

        /// <summary>
        /// Returns false when the services are missing or the stored type does not parse; otherwise
        /// returns the wrapper's result from applying the type.
        /// </summary>
        public bool Load(string projectFilePath)
        {
            if (_serviceProvider == null || _serviceProvider.ProjectService == null)
            {
                VCTracer.Trace(SAF.Libraries.Infrastructure.BTrace.SLBTraceLevelProvider.Err(), "Can't access service!");
                return false;
            }

            // if iomcpdataDir not exist, create it 
            if(!Directory.Exists(VMxIOMCPPathHelper.GetLocalUserMCPViewletDataDirPath()))
            {
                // CreateDirectory also creates any missing parent directories, so a fresh user
                // profile gets the whole path.
                Directory.CreateDirectory(VMxIOMCPPathHelper.GetLocalUserMCPViewletDataDirPath());
            }

            // get mcp type from vcp
            IVCResult<string> result = _serviceProvider.ProjectService.ReadMCPTypeFromVCP(projectFilePath);
            // If the type cannot be read from the project file, the branch below shows the type
            // already held in the shared content, without clearing any button data.
            if(result.Succeeded)
            {
                // parse the result to byte
                var parseResult = ParseMcpType(result.Value);

                if(!parseResult.Succeeded)
                {
                    VCTracer.Text(SAF.Libraries.Infrastructure.BTrace.SLBTraceLevelProvider.Err(), "error parsing mcp type: {0}", result.Value);
                    return false;
                }
                
                // A parsed value above 3 reaches SetMCP's default case, so Load returns false, for
                // example "07" parses to 7 and is rejected there.
                return SetMCP(parseResult.Value);
            }

            return SetAndUpdateMCPViewlet(_buttonsCustomContent.MCPType);
        }

        /// <summary>
        /// Parse errors are traced and swallowed, so callers only see the Succeeded flag of the
        /// returned result and never an exception.
        /// </summary>
        private VCResult<byte> ParseMcpType(string mcpType)
        {
            try{
                // Byte.Parse accepts "0" to "255" with surrounding whitespace: "03" gives 3, "256"
                // throws OverflowException, "" or "a" throws FormatException, null throws
                // ArgumentNullException.
                return new VCResult<byte> (Byte.Parse(mcpType), true);
            }
            catch(ArgumentNullException e){
                    VCTracer.Text(SAF.Libraries.Infrastructure.BTrace.SLBTraceLevelProvider.Err(), "error parsing mcp type: {0}", e.ToString());
            }
            catch(FormatException e){
                    VCTracer.Text(SAF.Libraries.Infrastructure.BTrace.SLBTraceLevelProvider.Err(), "error parsing mcp type: {0}", e.ToString());
            }
            catch(OverflowException e){
                    VCTracer.Text(SAF.Libraries.Infrastructure.BTrace.SLBTraceLevelProvider.Err(), "error parsing mcp type: {0}", e.ToString());
            }

            return new VCResult<byte>();

        }

        /// <summary>
        /// Writes the OA station's current type, not the shared content's type, into the given
        /// project file and returns false at the first failing step.
        /// </summary>
        public bool Save(string projectFilePath)
        {
            // get mcp type from oa station <string>
            if (_serviceProvider == null || _serviceProvider.ProjectService == null)
            {
                VCTracer.Trace(SAF.Libraries.Infrastructure.BTrace.SLBTraceLevelProvider.Err(), "Can't access service!");
                return false;
            }

            IVCResult<byte> ret = _serviceProvider.OACommService.OAStation.GetMCPType();

            // get mcpType from OAStation
            if (!ret.Succeeded)
            {
                VCTracer.Trace(SAF.Libraries.Infrastructure.BTrace.SLBTraceLevelProvider.Err(), "Can't get mcp type from oa station!");
                return false;
            }

            // valid value check
            if (ret.Value > 3 || ret.Value < 0)
            {
                VCTracer.Trace(SAF.Libraries.Infrastructure.BTrace.SLBTraceLevelProvider.Err(), "mcp type from oa station is invaild!");
                return false;
            }

            // set result type to string, and add extra 0 when it is a one digit value
            string mcpType=ret.Value.ToString("00");

            // call vcp service to set mcp type
            if (!_serviceProvider.ProjectService.SetMCPTypeToVCP(projectFilePath, mcpType))
            {
                VCTracer.Trace(SAF.Libraries.Infrastructure.BTrace.SLBTraceLevelProvider.Err(), "Can't save the change of mcp type to vcp!");
                return false;
            }

            return true;
        }

        public void OnVCEvent(object sender, IVMxEventArgsV1 args)
        {
            // Malformed events are traced and dropped before the switch dereferences args.Event.
            if (args == null || args.Event == null)
            {
                VCTracer.Trace(SAF.Libraries.Infrastructure.BTrace.SLBTraceLevelProvider.Err(), "invalid args event!");
                return;
            }

            if (_vmxIOMCPViewletViewModel == null)
            {
                VCTracer.Trace(SAF.Libraries.Infrastructure.BTrace.SLBTraceLevelProvider.Err(), "Can't access MCP viewlet view model!");
                return;
            }

            switch (args.Event.EventType)
            {
                case VMxEventTypeEnum.PROJECT_OPENED_SUCCESSFULLY:
                {
                    //only activate when opening project successfully to avoid duplicate load
                    Load(_serviceProvider.ProjectService.GetProjectFilePath());
                    break;
                }

                case VMxEventTypeEnum.VCP_ACTIVATE_VIEWLETS:
                {
                    // Any other LParam value leaves the displayed type unchanged.
                    if (args.Event.LParam == 1)
                    {

                        this.SetMCPType();

                    }
                    break;
                }
                
                case VMxEventTypeEnum.VCP_SAVE_BEGIN:
                {
                    // save the mcp type to the shadow project file
                    Save(_serviceProvider.ProjectService.GetShadowProjectFilePath());
                    break;
                }

                // Events handled in the cases above are not passed on, so the view model never
                // sees project open, viewlet activation or save begin.
                default:
                    _vmxIOMCPViewletViewModel.OnVCEvent(sender, args);
                    break;
            }

        }

        /// <summary>
        /// Setting this only changes the shared content; the wrapper is not refreshed until SetMCP
        /// or Load runs.
        /// </summary>
        public VMxIOMCPTypesEnum MCPType { get => _buttonsCustomContent.MCPType; set => _buttonsCustomContent.MCPType = value; }

        /// <summary>
        /// Performs no range check of its own; a value from the OA station above 3 fails in SetMCP
        /// and makes this return false.
        /// </summary>
        public bool SetMCPType()
        {
            if (_serviceProvider == null)
            {
                VCTracer.Trace(SAF.Libraries.Infrastructure.BTrace.SLBTraceLevelProvider.Err(), "Can't access service!");
                return false;
            }

            IVCResult<byte> ret = _serviceProvider.OACommService.OAStation.GetMCPType();

            // get mcpType from OAStation
            if (!ret.Succeeded)
            {
                VCTracer.Trace(SAF.Libraries.Infrastructure.BTrace.SLBTraceLevelProvider.Err(), "Can't get mcp type from oa station!");
                return false;
            }

            if (!SetMCP(ret.Value))
            {
                VCTracer.Trace(SAF.Libraries.Infrastructure.BTrace.SLBTraceLevelProvider.Err(), "Can't set mcp type !");
                return false;
            }

            return true;

        }

        // set and update identical
        private bool SetMCP(byte mcpType)
        {
            // Button data is cleared before the type is examined, so even a rejected value in the
            // default case leaves the buttons cleared.
            _buttonsCustomContent.ClearAllButtonContentData();

            switch (mcpType)
            {
                case 0:
                    _buttonsCustomContent.MCPType = VMxIOMCPTypesEnum.MILLING;
                    return SetAndUpdateMCPViewlet(VMxIOMCPTypesEnum.MILLING);

                case 1:
                    _buttonsCustomContent.MCPType = VMxIOMCPTypesEnum.TURNING;
                    return SetAndUpdateMCPViewlet(VMxIOMCPTypesEnum.TURNING);

                case 2:
                    _buttonsCustomContent.MCPType = VMxIOMCPTypesEnum.GRP;
                    return SetAndUpdateMCPViewlet(VMxIOMCPTypesEnum.GRP);

                case 3:
                    // ReadDataAndFill fills the shared content with custom data; on success the
                    // wrapper is shown with the base type the reader reports rather than a fixed
                    // type.
                    if (!_elementDataReader.ReadDataAndFill())
                    {
                        VCTracer.Trace(SAF.Libraries.Infrastructure.BTrace.SLBTraceLevelProvider.Err(), "error reading custom mcp data!");
                        VCTracer.Trace(SAF.Libraries.Infrastructure.BTrace.SLBTraceLevelProvider.Wrn(), "set default MCP (milling MCP)");

                        // On a failed read the shared type is forced to milling so it matches what
                        // the wrapper then displays.
                        _buttonsCustomContent.MCPType = VMxIOMCPTypesEnum.MILLING;
                        return SetAndUpdateMCPViewlet(VMxIOMCPTypesEnum.MILLING);
                    }
                    return SetAndUpdateMCPViewlet(_elementDataReader.GetCurrentBaseMcpType());

                // Values 4 to 255 change nothing displayed and make the caller's result false.
                default:
                    VCTracer.Trace(SAF.Libraries.Infrastructure.BTrace.SLBTraceLevelProvider.Err(), "invaild mcp type!");
                    return false;

            }
        }

        /// <summary>
        /// The wrapper's bool becomes the result of Load, SetMCP and SetMCPType.
        /// </summary>
        private bool SetAndUpdateMCPViewlet(VMxIOMCPTypesEnum mcpType)
        {
            return _visual.SetAndUpdateMCPViewlet(mcpType);
        }

        public bool UpdateViewletSize(double Width, double Height)
        {
            return true;
        }
    }
}
