/*
 * Drives the panel view model with host events and commands over StandInHost and checks the
 * results in the controller's process image by address. Each test builds the content, the
 * container and the view model, then initialises the container with the view model's OAStation and
 * marks the scheduler as running. Start sends PROJECT_LOADED and then the run state, which most
 * tests need before inputs reach the controller. Keys go through the click-release command, and
 * LEDs are read straight from the output container.
 */
using System.Linq;
using Siemens.SAF.Utilities;
using Siemens.VirtualPlatform.Common.VMxIOMCPViewlet;
using Siemens.VirtualPlatform.Middleware.Interfaces;
using Siemens.VirtualPlatform.Middleware.VMxIOMCPViewlet;
using Stubs;
using Xunit;
using Id = Siemens.VirtualPlatform.Common.VMxIOMCPViewlet.VMxIOMCPElementIdentityEnum;

/// <summary>
/// The view model as the viewlet joins it, over the stand-in host; checks the controller's process image.
/// </summary>
public class VMxIOMCPViewletViewModelTests
{
    private readonly StandInHost _host = new StandInHost(null, null);
    private readonly VMxIOMCPButtonsCustomContent _content = new VMxIOMCPButtonsCustomContent();
    private readonly VMxIOMCPElementContainer _container;
    private VMxIOMCPViewletViewModel _viewModel;

    public VMxIOMCPViewletViewModelTests()
    {
        _container = new VMxIOMCPElementContainer(_content);
        CreateViewModel();
        // Set after construction, so a single test can switch it off to check that presses are
        // refused.
        _host.SchedulingService.IsRunning = true;
    }

    private void CreateViewModel()
    {
        _viewModel = new VMxIOMCPViewletViewModel(_host, _container, _content);
        // The container needs the view model's station, so it can only be initialised after the
        // view model exists; re-running this helper replaces both.
        _container.Init(_viewModel.OAStation);
    }

    private void Send(VMxEventTypeEnum eventType, uint lParam = 0)
    {
        _viewModel.OnVCEvent(this, new StandInEventArgs(eventType, lParam));
    }

    private void Start()
    {
        // The job list is created on project load and the run state transfers the inputs, so the
        // order matters.
        Send(VMxEventTypeEnum.PROJECT_LOADED);
        Send(VMxEventTypeEnum.STATE_CHANGE, (uint)VMxStateChangeEnum.STATE_CHANGE_RUN_OP2);
    }

    private ulong Read(string address)
    {
        return _host.Controller.ReadValue(_host.Controller.GetElementIdentity(address).Value).Value;
    }

    private void SetOutput(string address, ulong value)
    {
        Assert.True(_host.Controller.WriteValue(_host.Controller.GetElementIdentity(address).Value, value));
    }

    private void Press(Id key, bool pressed)
    {
        _viewModel.ButtonClickReleaseCommand.Execute(new VMxIOMCPButtonEventArgs(key, pressed));
    }

    private IVMxIOMCPLedElement Led(Id key)
    {
        return _container.McpOutputElementContainer[key];
    }

    private bool JobListExists()
    {
        // A successful run of the job list is used as the sign that the list exists.
        return _host.Controller.ExecuteJobList(_viewModel.JobListName);
    }

    [Fact]
    public void ProjectLoadedCreatesTheJobListAndUnloadOrStopDeletesIt()
    {
        Send(VMxEventTypeEnum.PROJECT_LOADED);
        Assert.True(JobListExists());
        Send(VMxEventTypeEnum.PROJECT_UNLOADED);
        // Unloading the project deletes the list, and so does stopping the middleware after a new
        // load.
        Assert.False(JobListExists());

        Send(VMxEventTypeEnum.PROJECT_LOADED);
        Send(VMxEventTypeEnum.VCACCELEVENT_STOP_MIDDLEWARE);
        Assert.False(JobListExists());
    }

    [Fact]
    public void RunStateResetsLedsDisablesAndTransfersEveryInput()
    {
        _viewModel.IsMCPEnabled = true;
        // Before the run state the panel is enabled, an LED is lit and two inputs hold values.
        Led(Id.JOG).Value = true;
        ((IVMxIOMCPButtonElement)_container.McpInputElementContainer[Id.CYCLE_START]).Value = true;
        ((IVMxIOMCPKeySwitchElement)_container.McpInputElementContainer[Id.KEY_SWITCH]).Value = 2;

        Start();

        Assert.False(_viewModel.IsMCPEnabled);
        Assert.False(Led(Id.JOG).Value);
        // The run state writes every input, so CYCLE_START's true reads as 1 at I113.7 and the key
        // switch's 2 reads as 2 at IB119.
        Assert.Equal(1UL, Read("I113.7"));
        Assert.Equal(2UL, Read("IB119"));
        Assert.True(_container.McpInputElementContainer.Values.All(element => element.OAElementIdentity != null));
    }

    [Theory]
    [InlineData((uint)VMxStateChangeEnum.STATE_CHANGE_STOP_OP2, true, false, false)]
    [InlineData((uint)VMxStateChangeEnum.STATE_CHANGE_FIRST_RUNUP_OP2, false, true, true)]
    [InlineData(7u, true, true, true)]
    public void OtherStatesEnableOrResetThePanel(uint state, bool enabledBefore, bool enabledAfter, bool ledAfter)
    {
        _viewModel.IsMCPEnabled = enabledBefore;
        Led(Id.JOG).Value = true;

        Send(VMxEventTypeEnum.STATE_CHANGE, state);

        Assert.Equal(enabledAfter, _viewModel.IsMCPEnabled);
        Assert.Equal(ledAfter, Led(Id.JOG).Value);
    }

    [Fact]
    public void ColdRestartUnregistersTheLedsAndEnables()
    {
        Start();
        Send(VMxEventTypeEnum.STATE_CHANGE, (uint)VMxStateChangeEnum.STATE_CHANGE_COLD_RESTART_OP2);
        SetOutput("Q112.0", 1);
        Send(VMxEventTypeEnum.ChannelVc2IoReadRequested);

        Assert.True(_viewModel.IsMCPEnabled);
        // Q112.0 is set after the cold restart, yet the JOG LED stays off because the restart
        // unregistered the LEDs from change-driven reads.
        Assert.False(Led(Id.JOG).Value);
    }

    [Fact]
    public void PressSetsTheKeysInputBitAndReleaseClearsIt()
    {
        Start();
        Press(Id.RESET, true);
        Assert.Equal(1UL, Read("I113.4"));
        Press(Id.RESET, false);
        Assert.Equal(0UL, Read("I113.4"));
    }

    [Fact]
    public void PressIsRefusedWhileTheSchedulerStopsAndForNone()
    {
        Start();
        _host.SchedulingService.IsRunning = false;
        Press(Id.JOG, true);
        _host.SchedulingService.IsRunning = true;
        // A press while the scheduler is stopped and a press of None both leave IB112 at 0 and the
        // JOG element unset.
        Press(Id.None, true);

        Assert.Equal(0UL, Read("IB112"));
        Assert.False(((IVMxIOMCPButtonElement)_container.McpInputElementContainer[Id.JOG]).Value);
    }

    [Fact]
    public void RotarySwitchCommandWritesTheValueTheBindingSet()
    {
        Start();
        ((VMxIOMCPRotarySwitchElement)_container.McpInputElementContainer[Id.SPINDLE_OVERRIDE]).Value = 9;
        _viewModel.RotarySwitchCommand.Execute(new VMxIOMCPRotarySwitchControlEventArgs(Id.SPINDLE_OVERRIDE));

        Assert.Equal(9UL, Read("IB118"));
    }

    [Fact]
    public void KeySwitchCommandWritesItsPosition()
    {
        Start();
        _viewModel.KeySwitchCommand.Execute(new VMxIOMCPKeySwitchControlEventArgs(Id.KEY_SWITCH, 3));

        Assert.Equal(3UL, Read("IB119"));
    }

    [Fact]
    public void SoftkeySendsKeyDownThenKeyUp()
    {
        SUWin32NativeFunctions.SentInputs.Clear();
        _viewModel.OperatorPanelButtonCommand.Execute(new VMxIOOPButtonEventArgs(VMxIOOPKeyCodeEnum.F3, true));
        _viewModel.OperatorPanelButtonCommand.Execute(new VMxIOOPButtonEventArgs(VMxIOOPKeyCodeEnum.F3, false));

        // Both inputs share the type and key code and differ only in flags, so the press and the
        // release reach the same key.
        Assert.Equal(new[] { (1u, (ushort)0x72, 0u), (1u, (ushort)0x72, 2u) },
            SUWin32NativeFunctions.SentInputs.Select(input => (input.type, input.wVk, input.dwFlags)));
    }

    [Fact]
    public void AfterTheFirstJobListUpdateKeysWaitForTheNextAndResetLedsAreRereadOnce()
    {
        Start();
        SetOutput("Q112.1", 1);
        Send(VMxEventTypeEnum.UPDATE_JOBLIST);
        Assert.True(Led(Id.MDA).Value);

        // After the first update, the press is not written at once and I112.0 stays 0 until the
        // next update.
        Press(Id.JOG, true);
        Assert.Equal(0UL, Read("I112.0"));
        SetOutput("Q112.1", 0);
        Send(VMxEventTypeEnum.UPDATE_JOBLIST);

        Assert.Equal(1UL, Read("I112.0"));
        // MDA was read as lit on the first update and stays lit on the second, although Q112.1 has
        // returned to 0.
        Assert.True(Led(Id.MDA).Value);
    }

    [Fact]
    public void ReadRequestTakesTheChangedOutputsOnly()
    {
        Start();
        // Only Q116.4 changes, so EMERGENCY_STOP lights while MDA keeps the value set here.
        Led(Id.MDA).Value = true;
        SetOutput("Q116.4", 1);
        Send(VMxEventTypeEnum.ChannelVc2IoReadRequested);

        Assert.True(Led(Id.EMERGENCY_STOP).Value);
        Assert.True(Led(Id.MDA).Value);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void LedsStayUnregisteredWithoutTheServiceOrAnIdentity(bool withService)
    {
        if (withService)
        {
            // With the service, KEY_T6 becomes an LED at Q256.0, which the test expects to get no
            // identity; without it, the host has no change-driven read service.
            _container.McpOutputElementContainer[Id.KEY_T6] = new VMxIOMCPLedElement(Id.KEY_T6, "Q256.0");
        }
        else
        {
            _host.ChangedDrivenReadService = null;
        }

        CreateViewModel();
        Start();
        SetOutput("Q112.0", 1);
        Send(VMxEventTypeEnum.ChannelVc2IoReadRequested);

        // In both cases the JOG LED stays off after Q112.0 is set and read.
        Assert.False(Led(Id.JOG).Value);
    }

    [Fact]
    public void ElementsAndManagerRefuseWhatTheyCantReach()
    {
        var unresolved = new VMxIOMCPLedElement(Id.JOG, "Q112.8");
        var unassigned = new VMxIOMCPButtonElement(Id.JOG, "I112.0");
        unresolved.Init(_viewModel.OAStation);
        unassigned.Init(_viewModel.OAStation);

        // The address given to unresolved does not resolve, so it gets no identity and cannot
        // read.
        Assert.False(unresolved.AssignIdentity());
        Assert.False(unresolved.ReadValueFromOA());
        // AssignIdentity was never called on unassigned, so the write fails.
        Assert.False(unassigned.WriteValueToOA());

        var manager = new VMxIOMCPElementManager((VMxIOOAStation)_viewModel.OAStation);
        Assert.False(manager.AddChangedElement(unassigned));
        // The manager refuses an element without an identity, and writing the empty journal
        // returns false.
        Assert.False(manager.WriteChangedInputValuesAndClearJournal());
    }

    [Fact]
    public void ElementManagerRefusesAJobThatPassesTheJobListSize()
    {
        Start();
        var manager = new VMxIOMCPElementManager((VMxIOOAStation)_viewModel.OAStation);
        IVMxIOMCPInputElement jog = _container.McpInputElementContainer[Id.JOG];

        // 1024 bytes hold 73 jobs of 8 bytes and the 6 of "I112.0".
        Assert.All(Enumerable.Range(0, 73), job => Assert.True(manager.AddChangedElement(jog)));
        // The 74th job would pass the size, so it is refused; writing clears the journal, and a
        // job fits again.
        Assert.False(manager.AddChangedElement(jog));
        Assert.True(manager.WriteChangedInputValuesAndClearJournal());
        Assert.True(manager.AddChangedElement(jog));
    }
}
