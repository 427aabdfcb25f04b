/*
 * Builds a machine control panel in code as one WrapPanel and shows it as this control's content,
 * with every element wired to commands of the view model passed in. Presses, switch turns and each
 * control's loaded notification therefore go to the view model, not to this class. The constructor
 * binds enablement and size to the view model through DataContext. The panel exists only after
 * SetAndUpdateMCPViewlet has been called, and each call replaces it with a new one. The panel type
 * changes only which axis keys are shown.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Siemens.SAF.Libraries.Infrastructure.BTrace;
using Siemens.VirtualCommisioning.Utilities;
using Siemens.VirtualCommisioning.Utilities.Interfaces;
using Siemens.VirtualPlatform.Common.VMxIOMCPViewlet;

namespace Siemens.VirtualPlatform.Middleware.VMxIOMCPViewlet
{
    /// <summary>
    /// The viewlet's visual: holds the panel of the current type, built in code, enabled and sized by
    /// the view model.
    /// </summary>
    public class VMxIOMCPWrapper : UserControl
    {
        // The types differ in their axis keys only.
        private static readonly Dictionary<VMxIOMCPTypesEnum, VMxIOMCPElementIdentityEnum[]> AxisKeys =
            new Dictionary<VMxIOMCPTypesEnum, VMxIOMCPElementIdentityEnum[]>
            {
                { VMxIOMCPTypesEnum.MILLING, new[] { VMxIOMCPElementIdentityEnum.AXIS_X, VMxIOMCPElementIdentityEnum.AXIS_Y,
                    VMxIOMCPElementIdentityEnum.AXIS_Z, VMxIOMCPElementIdentityEnum.AXIS_4, VMxIOMCPElementIdentityEnum.AXIS_5,
                    VMxIOMCPElementIdentityEnum.AXIS_6 } },
                { VMxIOMCPTypesEnum.TURNING, new[] { VMxIOMCPElementIdentityEnum.AXIS_X, VMxIOMCPElementIdentityEnum.AXIS_Z,
                    VMxIOMCPElementIdentityEnum.AXIS_4 } },
                { VMxIOMCPTypesEnum.GRP, new[] { VMxIOMCPElementIdentityEnum.AXIS_X, VMxIOMCPElementIdentityEnum.AXIS_Y,
                    VMxIOMCPElementIdentityEnum.AXIS_Z, VMxIOMCPElementIdentityEnum.AXIS_4 } }
            };

        /// <summary>
        /// Used both to build the panel and, through DataContext, as the source of the
        /// constructor's bindings.
        /// </summary>
        private readonly IVMxIOMCPViewletViewModel _viewModel;
        private readonly IVCDispatcher _dispatcher;

        /// <summary>
        /// Neither argument is checked here; a null one is caught later by SetAndUpdateMCPViewlet.
        /// </summary>
        public VMxIOMCPWrapper(IVMxIOMCPViewletViewModel viewModel, IVCDispatcher dispatcher)
        {
            _viewModel = viewModel;
            _dispatcher = dispatcher;
            // The bindings below use property paths by name, so they resolve against this object.
            // A renamed view model property makes WPF drop the binding without an exception, and
            // the control keeps its default value.
            DataContext = viewModel;
            SetBinding(IsEnabledProperty, nameof(IVMxIOMCPViewletViewModel.IsMCPEnabled));
            // A nested path: it follows MCPEmbeddingAreaSize and then reads its Width.
            SetBinding(WidthProperty, "MCPEmbeddingAreaSize.Width");
            SetBinding(HeightProperty, "MCPEmbeddingAreaSize.Height");
        }

        /// <summary>
        /// Swaps in the panel for the type on the dispatcher's thread.
        /// </summary>
        public bool SetAndUpdateMCPViewlet(VMxIOMCPTypesEnum mcpType)
        {
            // CreatePanel dereferences _viewModel for every command, so the build is skipped
            // without either dependency. The caller gets false and an error trace, and the
            // previous content stays.
            if (_viewModel == null || _dispatcher == null)
            {
                VCTracer.Trace(SLBTraceLevelProvider.Err(), "Can't access view model or dispatcher!");
                return false;
            }

            // The whole panel is created inside the delegate, so every control is made on the
            // dispatcher's thread, as WPF's thread affinity needs. Assigning Content drops the old
            // panel and all its controls instead of updating them.
            _dispatcher.Invoke(() => Content = CreatePanel(mcpType));
            return true;
        }

        private UIElement CreatePanel(VMxIOMCPTypesEnum mcpType)
        {
            // Children are added in display order, and the WrapPanel lays them out left to right,
            // wrapping when the width bound in the constructor runs out.
            WrapPanel panel = new WrapPanel();
            // Passing the button through InitButton gives it the shared identity, caption and
            // commands. Its own lamp command is set in the initializer.
            panel.Children.Add(InitButton(new VCMcpEmergencyButton
            {
                McpLedIdentitiy = VMxIOMCPElementIdentityEnum.EMERGENCY_STOP,
                LampLoadedCommand = _viewModel.EmergencyButtonLoadedCommand
            }, VMxIOMCPElementIdentityEnum.EMERGENCY_STOP));

            // Each key with its lamp above it.
            for (VMxIOMCPElementIdentityEnum key = VMxIOMCPElementIdentityEnum.JOG; key <= VMxIOMCPElementIdentityEnum.WCS_MCS; key++)
            {
                // This skips keys that fall, by enum value, between AXIS_X and AXIS_6 but are
                // missing from the type's list. For TURNING that hides AXIS_Y, AXIS_5 and AXIS_6.
                // The dictionary is indexed only once a key is in that range, so a type without an
                // entry throws KeyNotFoundException at that point.
                if (key >= VMxIOMCPElementIdentityEnum.AXIS_X && key <= VMxIOMCPElementIdentityEnum.AXIS_6 && !AxisKeys[mcpType].Contains(key))
                {
                    continue;
                }

                // A StackPanel is vertical by default, which is why the LED added first sits above
                // its key.
                StackPanel keyWithLed = new StackPanel();
                keyWithLed.Children.Add(new VCMcpLed { Identity = key, LoadedCommand = _viewModel.LedLoadedCommand });
                keyWithLed.Children.Add(InitButton(new VCMcpButton(), key));
                panel.Children.Add(keyWithLed);
            }

            // This walks enum values one by one, so it relies on KEY_T1 to KEY_T6 being
            // consecutive.
            for (VMxIOMCPElementIdentityEnum key = VMxIOMCPElementIdentityEnum.KEY_T1; key <= VMxIOMCPElementIdentityEnum.KEY_T6; key++)
            {
                panel.Children.Add(InitButton(new VCMppButton { MppLedIdentity = key, LampLoadedCommand = _viewModel.MppButtonControlLoadedCommand }, key));
            }

            // Both switches share one pair of commands, and the view model tells them apart by
            // Identity. The tooltip is the enum name.
            foreach (VMxIOMCPElementIdentityEnum overrideSwitch in new[] { VMxIOMCPElementIdentityEnum.FEED_OVERRIDE, VMxIOMCPElementIdentityEnum.SPINDLE_OVERRIDE })
            {
                panel.Children.Add(new VCMcpRotarySwitchControl
                {
                    Identity = overrideSwitch,
                    ToolTip = overrideSwitch.ToString(),
                    Command = _viewModel.RotarySwitchCommand,
                    LoadedCommand = _viewModel.RotarySwitchControlLoadedCommand
                });
            }

            // No Identity is set on the key switch; only its tooltip and command link it to the
            // KEY_SWITCH element.
            panel.Children.Add(new VCMcpKeySwitchControl { ToolTip = VMxIOMCPElementIdentityEnum.KEY_SWITCH.ToString(), Command = _viewModel.KeySwitchCommand });

            // F1 to F8 are the consecutive values 0x70 to 0x77, so this adds eight buttons, each
            // captioned with its name, for example "F1".
            for (VMxIOOPKeyCodeEnum softkey = VMxIOOPKeyCodeEnum.F1; softkey <= VMxIOOPKeyCodeEnum.F8; softkey++)
            {
                panel.Children.Add(new VCOpSoftkeyButton { Keycode = softkey, Content = softkey.ToString(), PressReleaseCommand = _viewModel.OperatorPanelButtonCommand });
            }

            return panel;
        }

        /// <summary>
        /// Gives every panel button the same press, release and loaded commands and uses the
        /// identity's name as its caption. It returns the same instance so it can be used inline
        /// inside Add.
        /// </summary>
        private VCMcpButton InitButton(VCMcpButton button, VMxIOMCPElementIdentityEnum identity)
        {
            button.Identity = identity;
            button.Content = identity.ToString();
            button.PressReleaseCommand = _viewModel.ButtonClickReleaseCommand;
            button.LoadedCommand = _viewModel.McpButtonControlLoadedCommand;
            return button;
        }
    }
}
