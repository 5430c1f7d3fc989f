using System.Collections.Generic;
using Caliburn.Micro;

namespace ObvaTia.Frameworks
{
    /// <summary>
    /// Observable collection that view models expose to the views.
    /// </summary>
    public class ViewModelCollection<T> : BindableCollection<T>
    {
        public ViewModelCollection()
        {
        }

        public ViewModelCollection(IEnumerable<T> collection) : base(collection)
        {
        }
    }
}
