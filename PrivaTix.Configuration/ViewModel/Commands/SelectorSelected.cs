/*
 * Lets XAML attach a command to a Selector through an attached property. When the Command value
 * changes, OnSetCommandCallback finds or creates the selector's single
 * SelectorSelectedCommandBehavior and hands it the new value. The behavior is kept in a private
 * attached property on that selector.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace PrivaTix.Configuration.ViewModel.Commands
{
    /// <summary>
    /// Attached property for <see cref="Selector"/> objects: SelectorSelected.Command="xx" creates the
    /// selector's <see cref="SelectorSelectedCommandBehavior"/> and hands it the command.
    /// </summary>
    public static class SelectorSelected
    {
        /// <summary>
        /// The metadata callback runs only when the value changes, whether it comes from XAML, a
        /// binding or SetCommand.
        /// </summary>
        public static readonly DependencyProperty CommandProperty = DependencyProperty.RegisterAttached(
            "Command", typeof(ICommand), typeof(SelectorSelected), new PropertyMetadata(OnSetCommandCallback));

        /// <summary>
        /// One behavior per selector, so a new command replaces the old one.
        /// </summary>
        private static readonly DependencyProperty SelectedCommandBehaviorProperty = DependencyProperty.RegisterAttached(
            "SelectedCommandBehavior", typeof(SelectorSelectedCommandBehavior), typeof(SelectorSelected), null);

        public static void SetCommand(Selector selector, ICommand command)
        {
            selector.SetValue(CommandProperty, command);
        }

        public static ICommand GetCommand(Selector selector)
        {
            return selector.GetValue(CommandProperty) as ICommand;
        }

        private static void OnSetCommandCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            Selector selector = dependencyObject as Selector;
            // On anything other than a Selector the value is stored but nothing else happens.
            if (selector != null)
            {
                SelectorSelectedCommandBehavior behavior = selector.GetValue(SelectedCommandBehaviorProperty) as SelectorSelectedCommandBehavior;
                if (behavior == null)
                {
                    behavior = new SelectorSelectedCommandBehavior(selector);
                    selector.SetValue(SelectedCommandBehaviorProperty, behavior);
                }
                // A null value, or one that is not an ICommand, clears the behavior's command, but
                // the behavior stays attached to the selector.
                behavior.Command = e.NewValue as ICommand;
            }
        }
    }
}
