using System.Runtime.CompilerServices;
using Caliburn.Micro;

namespace ObvaTia.Frameworks
{
    /// <summary>
    /// Base of every view model: Caliburn's change notification plus SetProperty.
    /// </summary>
    public class ViewModelBase : PropertyChangedBase
    {
        /// <summary>
        /// Assigns and raises PropertyChanged only when the value differs; returns whether it did.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            return Set(ref field, value, propertyName);
        }
    }
}
