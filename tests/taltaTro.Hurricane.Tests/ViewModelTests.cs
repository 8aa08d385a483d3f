/*
 * Checks which property names ViewModel<T>.Notify raises through PropertyChanged for each way of
 * naming a property, using PersonViewModel as a small subclass.
 */
using System;
using System.Collections.Generic;
using taltaTro.Hurricane.Xaml;
using Xunit;

namespace taltaTro.Hurricane.Tests
{
    public class PersonViewModel : ViewModel<PersonViewModel>
    {
        private string _name;

        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                // With no argument, Notify raises the calling member's name, here Name.
                Notify();
            }
        }

        /// <summary>
        /// Setting Age raises nothing; NotifyAge raises its name on demand.
        /// </summary>
        public int Age { get; set; }

        public void NotifyAge() => Notify(x => x.Age);

        public void NotifyByName(string propertyName) => Notify(propertyName);

        /// <summary>
        /// The expression is a computation rather than a property access, and the test expects
        /// Notify to throw InvalidOperationException for it.
        /// </summary>
        public void NotifyComputed() => Notify(x => x.Age + 1);
    }

    public class ViewModelTests
    {
        [Fact]
        public void NotifyRaisesPropertyChangedWithTheName()
        {
            var viewModel = new PersonViewModel();
            var names = new List<string>();
            viewModel.PropertyChanged += (sender, e) => names.Add(e.PropertyName);

            viewModel.Name = "Ann";
            viewModel.NotifyAge();
            viewModel.NotifyByName("Other");

            Assert.Equal(new[] { "Name", "Age", "Other" }, names);
            Assert.Throws<InvalidOperationException>(() => viewModel.NotifyComputed());
        }
    }
}
