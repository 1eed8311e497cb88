/*
 * Base class for view models that raises PropertyChanged either from a property name or from a
 * lambda such as () => Name, which resolves to the same name.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Utils.MVVM
{
    public class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            // Copied to a local so that a handler removed on another thread between the null check
            // and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public void OnPropertyChanged<T>(Expression<Func<T>> property)
        {
            Expression body = property.Body;
            // A Convert wrapper, as when T is object and the property is a value type, is removed
            // first. Any body that is not a member access makes the cast yield null and throws
            // NullReferenceException.
            if (body is UnaryExpression)
            {
                body = (body as UnaryExpression).Operand;
            }
            OnPropertyChanged((body as MemberExpression).Member.Name);
        }
    }
}
