using System;

namespace Siemens.VirtualPlatform.Middleware.VMxIOMCPViewlet
{
    /// <summary>
    /// The operator panel's softkeys, valued with their Windows virtual-key codes.
    /// </summary>
    public enum VMxIOOPKeyCodeEnum
    {
        F1 = 0x70,
        F2 = 0x71,
        F3 = 0x72,
        F4 = 0x73,
        F5 = 0x74,
        F6 = 0x75,
        F7 = 0x76,
        F8 = 0x77
    }

    /// <summary>
    /// A softkey pressed or released.
    /// </summary>
    public class VMxIOOPButtonEventArgs : EventArgs
    {
        public VMxIOOPButtonEventArgs(VMxIOOPKeyCodeEnum keycode, bool pressed)
        {
            Keycode = keycode;
            Pressed = pressed;
        }

        public VMxIOOPKeyCodeEnum Keycode { get; }
        public bool Pressed { get; }
    }
}
