using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.Runtime.CompilerServices;

namespace taltaTro.Hurricane.Xaml
{
    /// <summary>
    ///     This is the basic viewmodel in Hurricane.
    /// </summary>
    [DataContract]
    public abstract class ViewModel<TViewModelDerivation> : IViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Provides a basic notification system, which is essential for bindings.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        ///     Provides a specific notification for a given property.
        /// </summary>
        protected void Notify<TValue>(Expression<Func<TViewModelDerivation, TValue>> memberSelector)
        {
            // The selector has to be a direct member access such as x => x.Name. Any other body
            // throws.
            var body = memberSelector.Body;
            switch (body.NodeType)
            {
                case ExpressionType.MemberAccess:
                    var propertyName = ((MemberExpression)body).Member.Name;
                    Notify(propertyName);
                    break;
                default:
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        ///     Provides a specific notification.
        /// </summary>
        /// <param name="propertyName">The property name, per default the caller gets determined automatically.</param>
        protected void Notify([CallerMemberName] string propertyName = "")
        {
            // When called from a property setter without an argument, the compiler fills in the
            // setter's property name.
            NotifyPropertyChange(propertyName);
        }

        private void NotifyPropertyChange(string propertyName)
        {
            // The handler is invoked directly after the null check, so a subscriber removed
            // between the check and the call can cause a NullReferenceException.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
