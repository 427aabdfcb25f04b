namespace Siemens.VirtualCommisioning.Utilities
{
    /// <summary>
    /// A value together with the flag that tells whether the call that made it succeeded.
    /// </summary>
    public interface IVCResult<out T>
    {
        bool Succeeded { get; }
        T Value { get; }
    }
}
