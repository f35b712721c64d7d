using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace DorbeVex.Client.Library.UI
{
    /// <summary>
    /// Declarative binding tool for WinForms. Allows to bind UI components to an UI action in a type safe way.
    /// </summary>
    public partial class CommandBinder : IDisposable
    {
        private readonly Dictionary<Component, ICommand> mapping = new Dictionary<Component, ICommand>();
        private readonly Dictionary<ICommand, IList<Component>> innerMapping = new Dictionary<ICommand, IList<Component>>();

        /// <summary>
        /// Initializes a new instance of the <see cref="CommandBinder"/> class.
        /// </summary>
        public CommandBinder()
        {
        }

        /// <summary>
        /// Binds an action to the specified UI component.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="component">The component.</param>
        /// <exception cref="System.ArgumentNullException"></exception>
        /// <exception cref="System.ArgumentException"></exception>
        /// <exception cref="EventNotFoundException"></exception>
        public void Bind(ICommand command, Component component)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            if (component == null)
            {
                throw new ArgumentNullException("component");
            }

            // Retrieve event info for this component
            Type componentKind = component.GetType();
            // A component may be bound to only one command, but one command may drive many
            // components.
            if (mapping.ContainsKey(component))
            {
                throw new ArgumentException(string.Format("The component {0} is already bound to an action", componentKind.Name));
            }

            // Only components that expose a public "Click" event can be bound; it is found by
            // reflection.
            const string EventName = "Click";
            System.Reflection.EventInfo eventInfo = componentKind.GetEvent(EventName);

            if (eventInfo == null)
            {
                throw new EventNotFoundException(string.Format("The component {1} doesn't have any event named {0}", EventName, componentKind.FullName));
            }

            // Bind event of the component to executing the action
            eventInfo.AddEventHandler(component, new EventHandler(ComponentClick));
            // The handler is attached once per Bind call, so a command bound to N components
            // raises CommandCanExecuteChanged N times per change.
            command.CanExecuteChanged += new EventHandler(CommandCanExecuteChanged);

            // Keep mapping
            mapping.Add(component, command);

            IList<Component> components;

            // innerMapping is the reverse index that CommandCanExecuteChanged uses to find every
            // component of a command.
            if (!innerMapping.TryGetValue(command, out components))
            {
                components = new List<Component>();
                innerMapping.Add(command, components);
            }

            components.Add(component);
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Remove all associations.
            foreach (var pair in innerMapping)
            {
                var command = pair.Key;
                var components = pair.Value;
                // Handlers are removed by matching delegates, so each unsubscribe undoes exactly
                // one subscription made in Bind, and Bind made one per component.
                foreach (var component in components)
                {
                    command.CanExecuteChanged -= CommandCanExecuteChanged;
                    // GetEvent cannot return null here, because Bind already refused components
                    // without a Click event.
                    component.GetType().GetEvent("Click").RemoveEventHandler(component, new EventHandler(ComponentClick));
                }
            }
        }

        private void CommandCanExecuteChanged(object sender, EventArgs e)
        {
            // The sender must be the command itself; any other sender makes this cast throw.
            ICommand command = (ICommand)sender;
            IList<Component> targets;
            if (!innerMapping.TryGetValue(command, out targets))
            {
                return;
            }

            foreach (var component in targets)
            {
                Type kind = component.GetType();
                // The property is looked up by name at run time, and components without it are
                // silently skipped.
                PropertyInfo info = kind.GetProperty(CommandProperty);
                if (info != null)
                {
                    info.SetValue(component, command.CanExecute, null);
                }
            }
        }

        private void ComponentClick(object sender, EventArgs e)
        {
            ICommand command = null;
            Component component = sender as Component;
            // When the sender is not a Component, command stays null and nothing is executed.
            if (component != null && !mapping.TryGetValue(component, out command))
            {
                return;
            }

            if (command != null)
            {
                command.Execute();
            }
        }
    }
}
