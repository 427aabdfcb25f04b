// The host's part, as short as it goes: the stand-in host over the project file named on the
// command line, the viewlet in a window, and the events a middleware sends it.
using System;
using System.Windows;
using System.Windows.Threading;
using Siemens.VirtualPlatform.Middleware.Interfaces;
using Siemens.VirtualPlatform.Middleware.VMxIOMCPViewlet;
using Stubs;

namespace VMxIOMCPViewletHost
{
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            Application application = new Application();
            StandInHost host = new StandInHost(args[0], args[0]);
            host.SchedulingService.IsRunning = true;
            VMxIOMCPViewlet viewlet = new VMxIOMCPViewlet(host, new StandInDispatcher());

            void Send(VMxEventTypeEnum eventType, uint lParam = 0)
            {
                viewlet.OnVCEvent(host, new StandInEventArgs(eventType, lParam));
            }

            Window window = new Window { Title = viewlet.WindowTitle, Content = viewlet.Visual, SizeToContent = SizeToContent.WidthAndHeight };
            Send(VMxEventTypeEnum.PROJECT_LOADED);
            Send(VMxEventTypeEnum.PROJECT_OPENED_SUCCESSFULLY);
            Send(VMxEventTypeEnum.STATE_CHANGE, (uint)VMxStateChangeEnum.STATE_CHANGE_RUN_OP2);

            // The middleware's cycle: transfer the job list, then ask for the outputs.
            DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(100) };
            timer.Tick += (sender, e) =>
            {
                Send(VMxEventTypeEnum.UPDATE_JOBLIST);
                Send(VMxEventTypeEnum.ChannelVc2IoReadRequested);
            };
            timer.Start();

            window.Closing += (sender, e) =>
            {
                timer.Stop();
                Send(VMxEventTypeEnum.VCP_SAVE_BEGIN);
                Send(VMxEventTypeEnum.PROJECT_UNLOADED);
            };
            application.Run(window);
        }
    }
}
