using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Siemens.VirtualPlatform.Common.VMxIOMCPViewlet;

namespace Siemens.VirtualPlatform.Middleware.VMxIOMCPViewlet
{
    // The panel's controls, built in code. Each runs its loaded command with itself, so the view
    // model can bind it to its element.

    /// <summary>
    /// The lamp of an LED or of a key with a lamp inside.
    /// </summary>
    internal static class VCMcpLamp
    {
        internal static readonly Brush Off = Brushes.LightGray;

        /// <summary>
        /// A bool State property that lights its owner's background.
        /// </summary>
        internal static DependencyProperty RegisterState(System.Type ownerType)
        {
            return DependencyProperty.Register("State", typeof(bool), ownerType,
                new PropertyMetadata(false, (d, e) => d.SetValue(Panel.BackgroundProperty, (bool)e.NewValue ? Brushes.Yellow : Off)));
        }
    }

    /// <summary>
    /// A panel key: pressing and releasing it runs PressReleaseCommand with VMxIOMCPButtonEventArgs.
    /// </summary>
    public class VCMcpButton : Button, IVCMcpButtonChangeContent
    {
        public VCMcpButton()
        {
            Loaded += (sender, e) => LoadedCommand?.Execute(this);
        }

        public VMxIOMCPElementIdentityEnum Identity { get; set; }
        public ICommand PressReleaseCommand { get; set; }
        public ICommand LoadedCommand { get; set; }

        public bool ChangeButtonContent(VMxIOMCPButtonContentData contentData)
        {
            if (contentData == null)
            {
                return false;
            }

            Content = contentData.Text;
            return true;
        }

        protected override void OnIsPressedChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsPressedChanged(e);
            PressReleaseCommand?.Execute(new VMxIOMCPButtonEventArgs(Identity, IsPressed));
        }
    }

    /// <summary>
    /// A key with its lamp inside; LampLoadedCommand binds StateProperty to the lamp's element.
    /// </summary>
    public abstract class VCMcpLampButton : VCMcpButton
    {
        public static readonly DependencyProperty StateProperty = VCMcpLamp.RegisterState(typeof(VCMcpLampButton));

        protected VCMcpLampButton()
        {
            Background = VCMcpLamp.Off;
            Loaded += (sender, e) => LampLoadedCommand?.Execute(this);
        }

        public ICommand LampLoadedCommand { get; set; }
    }

    public class VCMcpEmergencyButton : VCMcpLampButton
    {
        public VMxIOMCPElementIdentityEnum McpLedIdentitiy { get; set; }
    }

    public class VCMppButton : VCMcpLampButton
    {
        public VMxIOMCPElementIdentityEnum MppLedIdentity { get; set; }
    }

    /// <summary>
    /// A key's lamp.
    /// </summary>
    public class VCMcpLed : Border
    {
        public static readonly DependencyProperty StateProperty = VCMcpLamp.RegisterState(typeof(VCMcpLed));

        public VCMcpLed()
        {
            Background = VCMcpLamp.Off;
            Height = 8;
            Loaded += (sender, e) => LoadedCommand?.Execute(this);
        }

        public VMxIOMCPElementIdentityEnum Identity { get; set; }
        public ICommand LoadedCommand { get; set; }
    }

    /// <summary>
    /// An override switch. Choosing a position sets Value, which the two-way binding writes into the
    /// element, and then runs Command.
    /// </summary>
    public class VCMcpRotarySwitchControl : ComboBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(byte),
            typeof(VCMcpRotarySwitchControl), new PropertyMetadata((byte)0, (d, e) => ((Selector)d).SelectedItem = e.NewValue));

        private const int Positions = 16;

        public VCMcpRotarySwitchControl()
        {
            ItemsSource = Enumerable.Range(0, Positions).Select(position => (byte)position).ToList();
            SelectedIndex = 0;
            Loaded += (sender, e) => LoadedCommand?.Execute(this);
            SelectionChanged += (sender, e) =>
            {
                if (SelectedItem is byte position)
                {
                    SetValue(ValueProperty, position);
                    Command?.Execute(new VMxIOMCPRotarySwitchControlEventArgs(Identity));
                }
            };
        }

        public VMxIOMCPElementIdentityEnum Identity { get; set; }
        public ICommand Command { get; set; }
        public ICommand LoadedCommand { get; set; }
    }

    /// <summary>
    /// The key switch, positions 0 to 3; turning it runs Command with the position.
    /// </summary>
    public class VCMcpKeySwitchControl : ComboBox
    {
        public VCMcpKeySwitchControl()
        {
            ItemsSource = Enumerable.Range(0, 4).Select(position => (byte)position).ToList();
            SelectedIndex = 0;
            SelectionChanged += (sender, e) =>
                Command?.Execute(new VMxIOMCPKeySwitchControlEventArgs(VMxIOMCPElementIdentityEnum.KEY_SWITCH, (byte)SelectedItem));
        }

        public ICommand Command { get; set; }
    }

    /// <summary>
    /// An operator panel softkey: pressing and releasing it runs PressReleaseCommand with
    /// VMxIOOPButtonEventArgs. It takes no focus, so the key reaches the window that has it.
    /// </summary>
    public class VCOpSoftkeyButton : Button
    {
        public VCOpSoftkeyButton()
        {
            Focusable = false;
        }

        public VMxIOOPKeyCodeEnum Keycode { get; set; }
        public ICommand PressReleaseCommand { get; set; }

        protected override void OnIsPressedChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsPressedChanged(e);
            PressReleaseCommand?.Execute(new VMxIOOPButtonEventArgs(Keycode, IsPressed));
        }
    }
}
