using System.Windows.Controls.Primitives;
using Microsoft.Practices.Composite.Presentation.Commands;
using System.Windows.Controls;

namespace PrivaTix.Configuration.ViewModel.Commands
{
    /// <summary>
    /// Custom behavior for <see cref="Selector"/> objects. Allows user to do Command="xx" instead of wiring up SelectionChanged event and
    /// invoking command. Inherits from <see cref="CommandBehaviorBase{T}"/>.
    /// </summary>
    public class SelectorSelectedCommandBehavior : CommandBehaviorBase<Selector>
    {
        /// <summary>
        /// Constructor specifying the object to attach the behavior to.
        /// </summary>
        /// <param name="selectableObject">Object that implments <see cref="Selector"/>.</param>
        public SelectorSelectedCommandBehavior(Selector selectableObject)
            : base(selectableObject)
        {
            // Subscribed for the lifetime of the selector; this class never removes the handler.
            selectableObject.SelectionChanged += this.OnSelectionChanged;
        }

        /// <summary>
        /// Event that gets wired up to SelectionChanged event. This event gets invoked when
        /// the user selects an item.
        /// </summary>
        /// <param name="sender">Automatically set to the object that had the event occur (<see cref="Selector"/>).</param>
        /// <param name="e">Arguments associated with the event.</param>
        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The parameter is set before executing so the command receives the new selection; it
            // is null when the selection was cleared.
            this.CommandParameter = this.TargetObject.SelectedItem;
            this.ExecuteCommand();
        }
    }
}
