using System;

namespace Siemens.VirtualCommisioning.Utilities.Interfaces
{
    /// <summary>
    /// Runs an action on the thread that owns the user interface.
    /// </summary>
    public interface IVCDispatcher
    {
        void Invoke(Action action);
    }
}
