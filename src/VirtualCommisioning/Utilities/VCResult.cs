namespace Siemens.VirtualCommisioning.Utilities
{
    /// <summary>
    /// A default-constructed result has failed and holds the default value.
    /// </summary>
    public class VCResult<T> : IVCResult<T>
    {
        public VCResult()
        {
        }

        public VCResult(T value, bool succeeded)
        {
            Value = value;
            Succeeded = succeeded;
        }

        public bool Succeeded { get; }
        public T Value { get; }
    }
}
