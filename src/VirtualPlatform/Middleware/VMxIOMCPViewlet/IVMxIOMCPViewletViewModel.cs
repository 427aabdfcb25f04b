using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace Siemens.VirtualPlatform.Middleware.VMxIOMCPViewlet
{
    /// <summary>
    /// What the panel's view binds to. It holds no PresentationCore or PresentationFramework type,
    /// so the view model loads where WPF doesn't run.
    /// </summary>
    public interface IVMxIOMCPViewletViewModel : INotifyPropertyChanged
    {
        ICommand ButtonClickReleaseCommand { get; }
        ICommand RotarySwitchCommand { get; }
        ICommand KeySwitchCommand { get; }
        ICommand OperatorPanelButtonCommand { get; }
        ICommand EmergencyButtonLoadedCommand { get; }
        ICommand LedLoadedCommand { get; }
        ICommand RotarySwitchControlLoadedCommand { get; }
        ICommand McpButtonControlLoadedCommand { get; }
        ICommand MppButtonControlLoadedCommand { get; }
        bool IsMCPEnabled { get; set; }
        Size MCPEmbeddingAreaSize { get; }
    }
}
