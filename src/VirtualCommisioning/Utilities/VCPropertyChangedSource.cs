using System.ComponentModel;

namespace Siemens.VirtualCommisioning.Utilities
{
    /// <summary>
    /// Base for classes that tell bound views when one of their properties changed.
    /// </summary>
    public abstract class VCPropertyChangedSource : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void ChangedProperty(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
