// Stand-in for CommandBehaviorBase<T> of Microsoft.Practices.Composite.Presentation.Commands (the
// Composite Application Library, which no registry serves). It holds only the members that
// SelectorSelectedCommandBehavior uses, each doing its work.
using System;
using System.Windows;
using System.Windows.Input;

namespace Microsoft.Practices.Composite.Presentation.Commands
{
    /// <summary>
    /// Base of behaviors that run a command when an event of their target object occurs.
    /// </summary>
    public class CommandBehaviorBase<T> where T : UIElement
    {
        /// <summary>
        /// Held weakly, so the behavior does not keep its control alive.
        /// </summary>
        private readonly WeakReference targetObject;

        public CommandBehaviorBase(T targetObject)
        {
            this.targetObject = new WeakReference(targetObject);
        }

        /// <summary>
        /// The command run by ExecuteCommand.
        /// </summary>
        public ICommand Command { get; set; }

        public object CommandParameter { get; set; }

        /// <summary>
        /// The control the behavior is attached to, or null once it has been collected.
        /// </summary>
        protected T TargetObject
        {
            get { return this.targetObject.Target as T; }
        }

        /// <summary>
        /// Runs Command with CommandParameter when there is a command and it can run.
        /// </summary>
        protected virtual void ExecuteCommand()
        {
            if (this.Command != null && this.Command.CanExecute(this.CommandParameter))
            {
                this.Command.Execute(this.CommandParameter);
            }
        }
    }
}
