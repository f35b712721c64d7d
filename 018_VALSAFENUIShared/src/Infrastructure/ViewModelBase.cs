using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;

namespace VALSAFEN.UI.Shared.Infrastructure
{
    /// <summary>
    /// Base of the WPF view models: property change notification, and commands kept by name whose
    /// [ManagedCommand] properties are asked again when one of the named properties changes.
    /// </summary>
    public abstract class ViewModelBase : NotificationObject
    {
        private ManagedCommandCollection _commandManager;

        /// <summary>
        /// The view model's commands, each built once on first use and kept under its property name.
        /// </summary>
        protected ManagedCommandCollection CommandManager => _commandManager ?? (_commandManager = new ManagedCommandCollection(this));

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            _commandManager?.RaiseCanExecuteChanged(propertyName);
        }
    }

    /// <summary>
    /// Commands of one view model by name; a command property marked [ManagedCommand("X")] has its
    /// CanExecuteChanged raised whenever the view model raises a change of X.
    /// </summary>
    public sealed class ManagedCommandCollection
    {
        private readonly object _owner;
        private readonly Dictionary<string, DelegateCommand> _commands = new Dictionary<string, DelegateCommand>();

        internal ManagedCommandCollection(object owner)
        {
            _owner = owner;
        }

        public ICommand Get(Action execute, [CallerMemberName] string name = null) => Get(execute, () => true, name);

        public ICommand Get(Action execute, Func<bool> canExecute, [CallerMemberName] string name = null)
        {
            lock (_commands)
            {
                if (!_commands.TryGetValue(name, out var command))
                {
                    command = new DelegateCommand(execute, canExecute);
                    _commands[name] = command;
                }
                return command;
            }
        }

        internal void RaiseCanExecuteChanged(string propertyName)
        {
            List<DelegateCommand> toRaise = new List<DelegateCommand>();
            lock (_commands)
            {
                foreach (var pair in _commands)
                {
                    var property = _owner.GetType().GetProperty(pair.Key);
                    var attribute = property == null ? null : (ManagedCommandAttribute)Attribute.GetCustomAttribute(property, typeof(ManagedCommandAttribute));
                    if (attribute != null && Array.IndexOf(attribute.PropertyNames, propertyName) >= 0)
                        toRaise.Add(pair.Value);
                }
            }
            toRaise.ForEach(c => c.RaiseCanExecuteChanged());
        }
    }
}
