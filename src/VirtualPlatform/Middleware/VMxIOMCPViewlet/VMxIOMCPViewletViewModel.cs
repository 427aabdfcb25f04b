/*
 * Acts as the WPF view model behind a panel of MCP controls: it turns control events into writes
 * on input elements and binds LED-style controls to output elements. Both kinds of element come
 * from an injected container keyed by VMxIOMCPElementIdentityEnum. A user change sets the
 * element's value and is then either queued in the element manager or written at once, depending
 * on whether the state desk reports that a job list transfer is required. Simulation events arrive
 * through OnVCEvent, which lets the state desk see the event first, then reacts to state changes,
 * project load and unload, and job-list updates, and finally hands the event to the LED
 * comparator. Queued input changes are flushed on UPDATE_JOBLIST, and LEDs forced off by a run or
 * stop transition are re-read on the next such flush, while operator-panel buttons bypass the
 * elements and become operating-system keystrokes.
 */
using Siemens.SAF.Controls;
using Siemens.SAF.Libraries.Infrastructure.BTrace;
using Siemens.SAF.Utilities;
using Siemens.VirtualCommisioning.Utilities;
using Siemens.VirtualCommisioning.Utilities.Interfaces;
using Siemens.VirtualPlatform.Common.VMxIOMCPViewlet;
using Siemens.VirtualPlatform.Middleware.Interfaces;
using Siemens.VirtualPlatform.Middleware.Interfaces.Internal;
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace Siemens.VirtualPlatform.Middleware.VMxIOMCPViewlet
{
    /// <summary>
    /// The class is its own station data provider, so the VMxIOOAStation built in the constructor
    /// reads JobListName and JobListByteSize from this instance.
    /// </summary>
    public sealed class VMxIOMCPViewletViewModel : VCPropertyChangedSource, IVMxIOMCPViewletViewModel, IVMxIOOAStationDataProvider
    {
        #region --- Members ---

        /// <summary>
        /// May be null; every use goes through ?., so service lookups then yield null and the
        /// scheduler check in OnButtonClickReleaseCommand treats the scheduler as not running.
        /// </summary>
        private readonly IMWServiceProvider _serviceProvider;
        /// <summary>
        /// Created in the constructor with this as its data provider; Initialize is called on
        /// PROJECT_LOADED and Finalize on PROJECT_UNLOADED or VCACCELEVENT_STOP_MIDDLEWARE.
        /// </summary>
        private readonly VMxIOOAStation _oaStation;
        /// <summary>
        /// Holds the journal of changed input elements; CommitInputElementChange and
        /// TransferAllButtons fill it, and WriteChangedInputValuesAndClearJournal writes it out and
        /// empties it.
        /// </summary>
        private readonly VMxIOMCPElementManager _mcpElementManager;
        /// <summary>
        /// Fed every event at the start of OnVCEvent; its JobListTransferRequired flag decides in
        /// CommitInputElementChange whether a change is queued or written directly.
        /// </summary>
        private readonly VMxIOMCPStateDesk _mcpStateDesk;
        /// <summary>
        /// Supplies both identity-keyed dictionaries; a null container or null inner dictionary
        /// makes every lookup and bulk operation log an error and fail.
        /// </summary>
        private IVMxIOMCPElementContainer _mcpElementContainer;
        /// <summary>
        /// Optional source of custom button content; when it is null, MCP buttons keep the content
        /// they already have.
        /// </summary>
        private IVMxIOMCPButtonCustomContent _buttonCustomContentContainer;
        /// <summary>
        /// Built over the same element container; it registers and unregisters LEDs and receives
        /// every event at the end of OnVCEvent.
        /// </summary>
        private readonly IVMxIOMCPElementComparator _mcpElementComparator;
        private bool _bIsMCPEnabled;
        /// <summary>
        /// Set when ResetLedElements forces LED values to false, and cleared by SynchronizeElements
        /// after it re-reads every LED, so the re-read happens once per reset.
        /// </summary>
        private bool _mcpMustBeInit;
        /// <summary>
        /// Starts at 800 by 240 and is changed only through the private setter, which raises the
        /// change notification.
        /// </summary>
        private Size _mcpEmbeddingAreaSize = new Size(800, 240);

        #endregion

        #region --- Construction & Destruction ---

        public VMxIOMCPViewletViewModel(
            IMWServiceProvider serviceProvider,
            IVMxIOMCPElementContainer mcpElementContainer,
            IVMxIOMCPButtonCustomContent buttonCustomContentContainer
        )
        {
            _serviceProvider = serviceProvider;
            // Each handler receives the command parameter or the loaded control as its object
            // argument and casts it to the type it expects, returning early on a mismatch.
            OperatorPanelButtonCommand = new SCActionCommand(OnOperatorPanelButtonCommand);
            ButtonClickReleaseCommand = new SCActionCommand(OnButtonClickReleaseCommand);
            RotarySwitchCommand = new SCActionCommand(OnRotarySwitchCommand);
            KeySwitchCommand = new SCActionCommand(OnKeySwitchCommand);
            EmergencyButtonLoadedCommand = new SCActionCommand(OnEmergencyButtonLoadedCommand);
            LedLoadedCommand = new SCActionCommand(OnLedLoadedCommand);
            RotarySwitchControlLoadedCommand = new SCActionCommand(OnRotarySwitchControlLoadedCommand);
            McpButtonControlLoadedCommand = new SCActionCommand(OnMcpButtonControlLoadedCommand);
            MppButtonControlLoadedCommand = new SCActionCommand(OnMppButtonControlLoadedCommand);

            // The element manager is built over the station, so the station must be created first.
            _oaStation = new VMxIOOAStation(this);
            _mcpStateDesk = new VMxIOMCPStateDesk();
            _mcpElementManager = new VMxIOMCPElementManager(_oaStation);
            _mcpElementContainer = mcpElementContainer;
            _buttonCustomContentContainer = buttonCustomContentContainer;
            // The changed-driven read service is taken with ?., so a null provider passes null
            // into the comparator instead of throwing here.
            _mcpElementComparator = new VMxIOMCPElementComparatorChangedDriven(serviceProvider?.ChangedDrivenReadService, _mcpElementContainer);
        }

        #endregion

        #region --- Public Commands ---

        public ICommand ButtonClickReleaseCommand
        {
            get;
            private set;
        }

        public ICommand RotarySwitchCommand
        {
            get;
            private set;
        }

        public ICommand KeySwitchCommand
        {
            get;
            private set;
        }

        public ICommand OperatorPanelButtonCommand
        {
            get;
            private set;
        }

        public ICommand EmergencyButtonLoadedCommand
        {
            get;
            private set;
        }

        public ICommand LedLoadedCommand
        {
            get;
            private set;
        }

        public ICommand RotarySwitchControlLoadedCommand
        {
            get;
            private set;
        }

        public ICommand McpButtonControlLoadedCommand
        {
            get;
            private set;
        }

        public ICommand MppButtonControlLoadedCommand
        {
            get;
            private set;
        }

        #endregion

        #region --- Public Properties ---

        #region IVMxIOOADataProvider

        public IVMxOADataDictionaryAccessServiceV1 DataDictionaryAccessService
        {
            get
            {
                // Resolved on each read rather than cached, so it follows whatever the provider
                // returns at that moment, and is null when no provider was given.
                return _serviceProvider?.DataDictionaryAccessService;
            }
        }

        public IVMxOACommandServiceV1 OACommandService
        {
            get
            {
                return _serviceProvider?.OACommandService;
            }
        }

        public IVMxIOOAStation OAStation
        {
            get
            {
                return _oaStation;
            }
        }

        #endregion

        #region IVMxIOOAStationDataProvider

        public string JobListName
        {
            get
            {
                return "VMxIOMCPJobList";
            }
        }

        /// <summary>
        /// Fixed at 1024 bytes for the job list used by this panel.
        /// </summary>
        public ulong JobListByteSize
        {
            get
            {
                return 1024;
            }
        }

        #endregion

        #region IVMxIOMCPViewlet

        /// <summary>
        /// The setter raises a change notification on every set, even when the value is unchanged;
        /// OnStateChange is the only writer shown.
        /// </summary>
        public bool IsMCPEnabled
        {
            get { return _bIsMCPEnabled; }

            set
            {
                _bIsMCPEnabled = value;
                ChangedProperty(nameof(IsMCPEnabled));
            }
        }

        public Size MCPEmbeddingAreaSize
        {
            get
            {
                return _mcpEmbeddingAreaSize;
            }

            private set
            {
                _mcpEmbeddingAreaSize = value;
                ChangedProperty(nameof(MCPEmbeddingAreaSize));
            }
        }

        #endregion

        #endregion

        #region --- Public Methods ---

        /// <summary>
        /// Builds a two-way binding, so moving the control writes straight into the element's Value
        /// and an element update moves the control. The source must be the concrete
        /// VMxIOMCPRotarySwitchElement, and each failure logs and returns an empty result.
        /// </summary>
        public IVCResult<BindingBase> RegisterRotarySwitchControl(VMxIOMCPElementIdentityEnum identity)
        {
            // Validate identity
            if (!IsKnownInputIdentity(identity))
            {
                VCTracer.Text(SLBTraceLevelProvider.Err(), "Unknown identity {0}!", identity.ToString());
                return new VCResult<BindingBase>();
            }

            // Read identity
            IVCResult<IVMxIOMCPInputElement> inputResult = GetInputElement(identity);
            if (!inputResult.Succeeded)
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), "Can't read element identity!");
                return new VCResult<BindingBase>();
            }

            // An input element of any other type yields null here and ends the call.
            VMxIOMCPRotarySwitchElement rotarySwitch = inputResult.Value as VMxIOMCPRotarySwitchElement;
            if (rotarySwitch == null)
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), "Can't access rotary switch element data!");
                return new VCResult<BindingBase>();
            }

            return new VCResult<BindingBase>(
                new Binding()
                {
                    Source = rotarySwitch,
                    Path = new PropertyPath("Value"),
                    Mode = BindingMode.TwoWay
                },
                true
            );
        }

        /// <summary>
        /// Unlike the rotary switch binding, no Mode is set, so the direction follows the default
        /// of the target dependency property the caller binds to.
        /// </summary>
        public IVCResult<BindingBase> RegisterLed(VMxIOMCPElementIdentityEnum identity)
        {
            IVCResult<IVMxIOMCPLedElement> outputResult = GetOutputElement(identity);
            if (!outputResult.Succeeded)
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), "Can't get output element!");
                return new VCResult<BindingBase>();
            }

            VMxIOMCPLedElement led = outputResult.Value as VMxIOMCPLedElement;
            if (led == null)
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), "Can't access led element!");
                return new VCResult<BindingBase>();
            }

            return new VCResult<BindingBase>(
                new Binding()
                {
                    Source = led,
                    Path = new PropertyPath("Value")
                },
                true
            );
        }

        #endregion

        #region --- Private Methods ---

        /// <summary>
        /// The scheduler check runs before the element lookup, so a press while the scheduler is
        /// stopped or unavailable changes nothing, not even the element's Value.
        /// </summary>
        private void OnButtonClickReleaseCommand(object sender)
        {
            VMxIOMCPButtonEventArgs buttonEventArgs = sender as VMxIOMCPButtonEventArgs;
            if (buttonEventArgs == null)
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), "Invalid button data!");
                return;
            }

            if (!buttonEventArgs.IsValid())
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), "Invalid button data!");
                return;
            }

            // Check element manager
            if (_mcpElementManager == null)
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), "Can't access element manager!");
                return;
            }

            // Comparing with != true treats a null anywhere in the chain the same as a stopped
            // scheduler.
            if (_serviceProvider?.BackendServiceProvider?.SchedulingService?.IsRunning != true)
            {
                VCTracer.Trace(SLBTraceLevelProvider.Wrn(), "Button press is ignored because the scheduler is not running!");
                return;
            }

            VCTracer.Text(SLBTraceLevelProvider.T1(), "Submit button state called: {0}, {1}",
                buttonEventArgs.Pressed ? "pressed" : "released",
                buttonEventArgs.Identity.ToString()
            );

            // Read identity
            IVCResult<IVMxIOMCPInputElement> inputElementResult = GetInputElement(buttonEventArgs.Identity);
            if (!inputElementResult.Succeeded)
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), "Can't read element identity!");
                return;
            }

            IVMxIOMCPButtonElement buttonElement = inputElementResult.Value as IVMxIOMCPButtonElement;
            if (buttonElement == null)
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), "Invalid button element!");
                return;
            }

            // The commit takes the element rather than a value, so the new state must already be
            // on the element before CommitInputElementChange is called.
            buttonElement.Value = buttonEventArgs.Pressed;
            if (!CommitInputElementChange(buttonElement))
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), "Failed to commit element changed!");
                return;
            }
        }

        /// <summary>
        /// Unlike the button and key switch handlers, this one copies no value from the arguments.
        /// It commits whatever the element's Value already holds, which the two-way binding from
        /// RegisterRotarySwitchControl keeps in step with the control, and it does not check the
        /// scheduler.
        /// </summary>
        private void OnRotarySwitchCommand(object parameter)
        {
            VMxIOMCPRotarySwitchControlEventArgs rotarySwitchEventArgs = parameter as VMxIOMCPRotarySwitchControlEventArgs;
            if (rotarySwitchEventArgs == null)
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), "Invalid rotary switch control data!");
                return;
            }

            VCTracer.Text(SLBTraceLevelProvider.T1(), "Submit rotary switch value called: {0}",
                rotarySwitchEventArgs.Identity.ToString()
            );

            // Read identity
            IVCResult<IVMxIOMCPInputElement> inputElementResult = GetInputElement(rotarySwitchEventArgs.Identity);
            if (!inputElementResult.Succeeded)
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), "Can't read element identity!");
                return;
            }

            IVMxIOMCPRotarySwitchElement rotarySwitchElement = inputElementResult.Value as IVMxIOMCPRotarySwitchElement;
            if (rotarySwitchElement == null)
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), "Invalid button element!");
                return;
            }

            // X2 prints the value as at least two hexadecimal digits, for example 10 as 0x0A.
            VCTracer.Text(SLBTraceLevelProvider.T1(), "Commiting rotary switch value: 0x{0:X2}", rotarySwitchElement.Value);

            if (!CommitInputElementChange(rotarySwitchElement))
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), "Failed to commit element changed!");
                return;
            }
        }

        /// <summary>
        /// There are two commit paths. While the state desk reports that a job list transfer is
        /// required, the element is added to the manager's journal and written later by
        /// SynchronizeElements on UPDATE_JOBLIST; otherwise it is written to the OA side at once.
        /// Any missing dependency or failed step returns false.
        /// </summary>
        private bool CommitInputElementChange(IVMxIOMCPInputElement inputElement)
        {
            if (inputElement == null)
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), "Can't access input element!");
                return false;
            }

            if (_mcpStateDesk == null)
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), "Can't access state desk!");
                return false;
            }

            if (_mcpElementManager == null)
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), "Can't access element manager!");
                return false;
            }

            // Check job list transfer required
            if (_mcpStateDesk.JobListTransferRequired)
            {
                if (!_mcpElementManager.AddChangedElement(inputElement))
                {
                    VCTracer.Text(SLBTraceLevelProvider.Err(), "Failed to insert value for element {0}!", inputElement.ID.ToString());
                    return false;
                }
            }
            else
            {
                // Write element value
                if (!inputElement.WriteValueToOA())
                {
                    VCTracer.Trace(SLBTraceLevelProvider.Err(), "Can't write value!");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Checks run in the order None, known key, container present, so the indexer at the end is
        /// only reached for a key the dictionary contains. The returned element is the one held in
        /// the container, so setting its Value affects every user of it.
        /// </summary>
        public IVCResult<IVMxIOMCPInputElement> GetInputElement(VMxIOMCPElementIdentityEnum identity)
        {
            if (identity == VMxIOMCPElementIdentityEnum.None)
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), "Invalid identity!");
                return new VCResult<IVMxIOMCPInputElement>();
            }

            if (!IsKnownInputIdentity(identity))
            {
                VCTracer.Text(SLBTraceLevelProvider.Err(), "Unknown identity {0}!", identity.ToString());
                return new VCResult<IVMxIOMCPInputElement>();
            }

            if (_mcpElementContainer?.McpInputElementContainer == null)
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), "Can't access container!");
                return new VCResult<IVMxIOMCPInputElement>();
            }

            return new VCResult<IVMxIOMCPInputElement>(
                _mcpElementContainer.McpInputElementContainer[identity],
                true
            );
        }

        /// <summary>
        /// Uses the same checks as GetInputElement, but against the output dictionary; an identity
        /// present only among inputs fails at the known-key check.
        /// </summary>
        public IVCResult<IVMxIOMCPLedElement> GetOutputElement(VMxIOMCPElementIdentityEnum identity)
        {
            if (identity == VMxIOMCPElementIdentityEnum.None)
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), "Invalid identity!");
                return new VCResult<IVMxIOMCPLedElement>();
            }

            if (!IsKnownOutputIdentity(identity))
            {
                VCTracer.Text(SLBTraceLevelProvider.Err(), "Unknown identity {0}!", identity.ToString());
                return new VCResult<IVMxIOMCPLedElement>();
            }

            if (_mcpElementContainer?.McpOutputElementContainer == null)
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), "Can't access container!");
                return new VCResult<IVMxIOMCPLedElement>();
            }

            return new VCResult<IVMxIOMCPLedElement>(
                _mcpElementContainer.McpOutputElementContainer[identity],
                true
            );
        }

        /// <summary>
        /// Copies the switch position from the arguments onto the element before committing; like
        /// the rotary handler, it does not check whether the scheduler is running.
        /// </summary>
        private void OnKeySwitchCommand(object sender)
        {
            VMxIOMCPKeySwitchControlEventArgs keySwitchEventArgs = sender as VMxIOMCPKeySwitchControlEventArgs;
            if (keySwitchEventArgs == null)
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), "Invalid button data!");
                return;
            }

            VCTracer.Text(SLBTraceLevelProvider.T1(), "Submit key switch value: {0}", keySwitchEventArgs.Value);

            IVCResult<IVMxIOMCPInputElement> inputElementResult = GetInputElement(keySwitchEventArgs.Identity);
            if (!inputElementResult.Succeeded)
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), "Can't read element identity!");
                return;
            }

            IVMxIOMCPKeySwitchElement keySwitchElement = inputElementResult.Value as IVMxIOMCPKeySwitchElement;
            if (keySwitchElement == null)
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), "Invalid key switch element!");
                return;
            }

            keySwitchElement.Value = keySwitchEventArgs.Value;

            if (!CommitInputElementChange(keySwitchElement))
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), "Failed to commit element changed!");
                return;
            }
        }

        /// <summary>
        /// Operator-panel buttons bypass the element container entirely: the key code and press
        /// state go straight to SendKeyInput, and arguments of any other type are dropped without a
        /// trace.
        /// </summary>
        private void OnOperatorPanelButtonCommand(object sender)
        {
            VMxIOOPButtonEventArgs keyEventArgs = sender as VMxIOOPButtonEventArgs;
            if (keyEventArgs == null)
            {
                return;
            }

            SendKeyInput(keyEventArgs.Keycode, keyEventArgs.Pressed);
        }

        /// <summary>
        /// Each Loaded handler binds a freshly loaded control to the element with the control's
        /// identity; if that identity is unknown, the control stays unbound and only a trace is
        /// written.
        /// </summary>
        private void OnEmergencyButtonLoadedCommand(object sender)
        {
            VCMcpEmergencyButton emergenyButton = sender as VCMcpEmergencyButton;
            if (emergenyButton == null)
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), "Can't access emergency button!");
                return;
            }

            IVCResult<BindingBase> registerResult = RegisterLed(emergenyButton.McpLedIdentitiy);
            if (!registerResult.Succeeded)
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), "Failed to register led!");
                return;
            }

            // The emergency button's state follows the output element named by McpLedIdentitiy,
            // not an input element.
            emergenyButton.SetBinding(VCMcpEmergencyButton.StateProperty, registerResult.Value);
        }

        private void OnLedLoadedCommand(object sender)
        {
            VCMcpLed led = sender as VCMcpLed;
            if (led == null)
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), "Can't access led!");
                return;
            }

            IVCResult<BindingBase> registerResult = RegisterLed(led.Identity);
            if (!registerResult.Succeeded)
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), "Failed to register led!");
                return;
            }

            led.SetBinding(VCMcpLed.StateProperty, registerResult.Value);
        }

        private void OnRotarySwitchControlLoadedCommand(object sender)
        {
            VCMcpRotarySwitchControl rotarySwitchControl = sender as VCMcpRotarySwitchControl;
            if (rotarySwitchControl == null)
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), "Can't access rotary switch control!");
                return;
            }

            IVCResult<BindingBase> registerResult = RegisterRotarySwitchControl(rotarySwitchControl.Identity);
            if (!registerResult.Succeeded)
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), "Failed to register led!");
                return;
            }

            rotarySwitchControl.SetBinding(VCMcpRotarySwitchControl.ValueProperty, registerResult.Value);
        }

        /// <summary>
        /// Dispatcher.Invoke blocks until the UI thread has run the re-entered call, which then
        /// passes the CheckAccess test and continues below; WPF controls may only be touched from
        /// the thread that owns them.
        /// </summary>
        private void OnMcpButtonControlLoadedCommand(object sender)
        {
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    OnMcpButtonControlLoadedCommand(sender);
                });
                return;
            }

            IVCMcpButtonChangeContent pushButton = sender as IVCMcpButtonChangeContent;
            if (pushButton == null)
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), "Can't access MCP button control!");
                return;
            }

            // An identity without custom content returns null and the button keeps its existing
            // content; a null container has the same effect.
            VMxIOMCPButtonContentData content = _buttonCustomContentContainer?.GetButtonContentData(pushButton.Identity);
            if (content != null)
            {
                if (!pushButton.ChangeButtonContent(content))
                {
                    VCTracer.Trace(SLBTraceLevelProvider.Err(), "error set button content data!");
                }
            }
        }

        private void OnMppButtonControlLoadedCommand(object sender)
        {
            VCMppButton mppButton = sender as VCMppButton;
            if (mppButton == null)
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), "Can't access MPP button control!");
                return;
            }

            IVCResult<BindingBase> registerResult = RegisterLed(mppButton.MppLedIdentity);
            if (!registerResult.Succeeded)
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), "Failed to register led!");
                return;
            }

            // The MPP button's state is bound to the output element named by MppLedIdentity.
            mppButton.SetBinding(VCMppButton.StateProperty, registerResult.Value);
        }

        /// <summary>
        /// Builds a single keyboard record following the Win32 SendInput convention: type 1 marks
        /// keyboard input, wVk carries the virtual-key code, and dwFlags 0 means key down while 2
        /// means key up. A press and its release therefore arrive as two separate calls.
        /// </summary>
        private void SendKeyInput(VMxIOOPKeyCodeEnum keyCode, bool pressed)
        {
            SUWin32NativeDefines.KEYBOARDINPUT[] input = new SUWin32NativeDefines.KEYBOARDINPUT[1];
            input[0].type = 1u;
            // The enum value is cast straight to ushort, so VMxIOOPKeyCodeEnum members must carry
            // the virtual-key codes themselves.
            input[0].wVk = (ushort)keyCode;
            input[0].dwFlags = 0x0000;

            if (!pressed)
            {
                input[0].dwFlags = 2u;
            }

            VCTracer.Trace(SLBTraceLevelProvider.T1(), "SendInput: Type=%d, Key=%d, Flags=%d", (int)input[0].type, input[0].wVk, (int)input[0].dwFlags);
            // The size argument is the marshalled size of one record, which SendInput compares
            // with the structure size it expects.
            SUWin32NativeFunctions.SendInput((uint)input.Length, input, Marshal.SizeOf(typeof(SUWin32NativeDefines.KEYBOARDINPUT)));
        }

        /// <summary>
        /// Order matters here. The state desk sees the event first, so JobListTransferRequired
        /// already reflects it when the handlers below commit or flush changes. The LED comparator
        /// runs last, after any LED reset or re-read done for the same event.
        /// </summary>
        public void OnVCEvent(
            object sender,
            IVMxEventArgsV1 args
        )
        {
            if (_mcpStateDesk == null)
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), "Can't access state desk!");
                return;
            }

            if (_mcpElementComparator == null)
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), "Can't access state desk!");
                return;
            }

            _mcpStateDesk.OnVCEvent(
                sender,
                args
            );

            // PROJECT_UNLOADED and VCACCELEVENT_STOP_MIDDLEWARE share one path that finalizes the
            // OA station; other event types only reach the state desk and the comparator.
            switch (args.Event.EventType)
            {
                case VMxEventTypeEnum.STATE_CHANGE:
                    OnStateChange(args);
                    break;

                case VMxEventTypeEnum.PROJECT_UNLOADED:
                case VMxEventTypeEnum.VCACCELEVENT_STOP_MIDDLEWARE:
                    Unload();
                    break;

                case VMxEventTypeEnum.PROJECT_LOADED:
                    OnProjectLoaded();
                    break;

                case VMxEventTypeEnum.UPDATE_JOBLIST:
                    SynchronizeElements();
                    break;

                default:
                    break;
            }

            _mcpElementComparator.CheckLedsOnVCEvent(args);
        }

        private void OnStateChange(IVMxEventArgsV1 args)
        {
            if (args?.Event == null)
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), "Can't access event!");
                return;
            }

            uint param = args.Event.LParam;

            // LParam is unsigned, so values above int.MaxValue are rejected before the cast, which
            // would otherwise wrap them, for example 0xFFFFFFFF to -1. The remaining values must
            // also be named members of VMxStateChangeEnum.
            bool param_in_range = (param <= int.MaxValue) && Enum.IsDefined(typeof(VMxStateChangeEnum), (int)param);

            if (!param_in_range)
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), "Unknow VMxStateChangeEnum Value !");
                return;
            }

            switch ((VMxStateChangeEnum)param)
            {
                // On RUN_OP2 the steps run in this order: assign input identities and register
                // LEDs, force all LEDs to false and flag them for re-read, disable the panel, then
                // queue and write every input element. Each step runs even if an earlier one
                // failed, since the return values are not checked here.
                case VMxStateChangeEnum.STATE_CHANGE_RUN_OP2:
                    OnBootStart();
                    ResetLedElements();
                    IsMCPEnabled = false;
                    TransferAllButtons();
                    break;

                // Stop and first cold run-up only clear the LEDs and disable the panel; inputs are
                // not resent.
                case VMxStateChangeEnum.STATE_CHANGE_STOP_OP2:
                case VMxStateChangeEnum.STATE_CHANGE_FIRST_COLD_RUNUP_OP2:
                    ResetLedElements();
                    IsMCPEnabled = false;
                    break;

                // These states enable the panel without touching LEDs or inputs.
                case VMxStateChangeEnum.STATE_CHANGE_FIRST_RUNUP_OP2:
                case VMxStateChangeEnum.STATE_CHANGE_NONE:
                case VMxStateChangeEnum.STATE_CHANGE_ALARM_RUNUP_OP2:
                    IsMCPEnabled = true;
                    break;

                // Cold restart drops the comparator's LED registrations; the next RUN_OP2
                // registers them again through OnBootStart.
                case VMxStateChangeEnum.STATE_CHANGE_COLD_RESTART_OP2:
                    UnregisterLedElemenets();
                    IsMCPEnabled = true;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Every LED is forced to false, giving a defined off state until the next
        /// SynchronizeElements re-reads the real values because of the flag set at the end. When
        /// the container is missing, the flag is not set.
        /// </summary>
        private void ResetLedElements()
        {
            // Validate forward and backward output values
            if (_mcpElementContainer?.McpOutputElementContainer == null)
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), "Can't access output elements!");
                return;
            }

            // Initialize all element values
            foreach (IVMxIOMCPLedElement outputElement in _mcpElementContainer.McpOutputElementContainer.Values)
            {
                outputElement.Value = false;
            }

            _mcpMustBeInit = true;
        }

        /// <summary>
        /// Reads each LED value back from the OA side; it is called only from SynchronizeElements,
        /// once after a reset.
        /// </summary>
        private void ReinitLedElements()
        {
            // Validate forward and backward output values
            if (_mcpElementContainer?.McpOutputElementContainer == null)
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), "Can't access output elements!");
                return;
            }

            // Initialize all element values
            foreach (IVMxIOMCPLedElement outputElement in _mcpElementContainer.McpOutputElementContainer.Values)
            {
                outputElement.ReadValueFromOA();
            }
        }

        /// <summary>
        /// Runs on UPDATE_JOBLIST: it first writes and clears the journal of queued input changes,
        /// then re-reads all LEDs if a reset happened since the last run. If the write fails, the
        /// method returns early and the flag stays set, so the re-read waits for the next
        /// successful update.
        /// </summary>
        private bool SynchronizeElements()
        {
            // Check element manager
            if (_mcpElementManager == null)
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), "Can't access element manager!");
                return false;
            }

            // Write all changed element values
            if (!_mcpElementManager.WriteChangedInputValuesAndClearJournal())
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), "Failed to write element values!");
                return false;
            }

            // Reinitialize led elements
            if (_mcpMustBeInit)
            {
                ReinitLedElements();
                _mcpMustBeInit = false;
            }

            return true;
        }

        /// <summary>
        /// A failed Initialize is only traced; OnVCEvent carries on and still passes the event to
        /// the LED comparator.
        /// </summary>
        private bool OnProjectLoaded()
        {
            if (_oaStation == null)
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), "Can't access oa station!");
                return false;
            }

            if (!_oaStation.Initialize())
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), "Failed to initialize oa station!");
                return false;
            }

            return true;
        }

        private bool OnBootStart()
        {
            if (!RegisterMcpElements())
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), "Can't register elements!");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Stops at the first input element whose identity cannot be assigned, leaving later
        /// elements unassigned and the LEDs unregistered.
        /// </summary>
        private bool RegisterMcpElements()
        {
            // Check input
            if (_mcpElementContainer?.McpInputElementContainer == null)
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), "Can't access input element container!");
                return false;
            }

            // Assign element identities
            foreach (IVMxIOMCPInputElement inputElement in _mcpElementContainer.McpInputElementContainer.Values)
            {
                if (!inputElement.AssignIdentity())
                {
                    VCTracer.Text(SLBTraceLevelProvider.Err(), "Can't assign identity!");
                    return false;
                }
            }

            if (!RegisterLedElements())
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), "Can't register led elements");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reached only from OnVCEvent, which has already returned early when the comparator is
        /// null.
        /// </summary>
        private bool RegisterLedElements()
        {
            // Check output
            if (!_mcpElementComparator.RegisterLedElemenets())
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), "Can't register output elements");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Serves both as validation and as the guarantee that a later indexer finds the key; a
        /// missing container counts as an unknown identity.
        /// </summary>
        private bool IsKnownInputIdentity(VMxIOMCPElementIdentityEnum identity)
        {
            // Check input container
            if (_mcpElementContainer?.McpInputElementContainer == null)
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), "Can't access container!");
                return false;
            }

            return _mcpElementContainer.McpInputElementContainer.ContainsKey(identity);
        }

        private bool IsKnownOutputIdentity(VMxIOMCPElementIdentityEnum identity)
        {
            // Check output container
            if (_mcpElementContainer?.McpOutputElementContainer == null)
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), "Can't access container!");
                return false;
            }

            return _mcpElementContainer.McpOutputElementContainer.ContainsKey(identity);
        }

        /// <summary>
        /// Queues every input element regardless of JobListTransferRequired and writes the whole
        /// journal at once, so each current input value is sent, not only the changed ones. The
        /// first failing element stops the loop before the write step runs.
        /// </summary>
        private bool TransferAllButtons()
        {
            // Check element manager
            if (_mcpElementManager == null)
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), "Can't access element manager!");
                return false;
            }

            // Check input element container
            if (_mcpElementContainer?.McpInputElementContainer == null)
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), "Can't access container!");
                return false;
            }

            // Iterate all input elements
            foreach (IVMxIOMCPInputElement inputElement in _mcpElementContainer.McpInputElementContainer.Values)
            {
                if (!_mcpElementManager.AddChangedElement(inputElement))
                {
                    VCTracer.Text(SLBTraceLevelProvider.Err(), "Failed to insert value for element {0}!", inputElement.ToString());
                    return false;
                }
            }

            // Write all changes
            if (!_mcpElementManager.WriteChangedInputValuesAndClearJournal())
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), "Failed to write element values!");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Failure is traced but not propagated, so the cold-restart path still goes on to enable
        /// the panel.
        /// </summary>
        private void UnregisterLedElemenets()
        {
            // Check forward and backward elements
            if (!_mcpElementComparator.UnregisterLedElemenets())
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), "Failed to unregister output elements!");
                // Don't return here since unregistration is mandatory
            }
        }

        /// <summary>
        /// Counterpart of OnProjectLoaded; a failed Finalize is only traced, and no element state
        /// or journal is cleared here.
        /// </summary>
        private void Unload()
        {
            if (!_oaStation.Finalize())
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), "Failed to destroy oa station!");
            }
        }

        #endregion
    }
}
