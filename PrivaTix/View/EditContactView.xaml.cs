#region Using Directives

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using PrivaTix.ViewModel;
using Microsoft.Win32;
using System.Speech.Synthesis;
using System.Net.Mail;
using System.Speech.Recognition;
using System.Windows.Threading;

#endregion

namespace PrivaTix.View
{
    /// <summary>
    /// Interaction logic for EditContactView.xaml
    /// </summary>
    public partial class EditContactView : UserControl
    {
        public EditContactView()
        {
            // Must run first: it creates the buttons declared in the XAML, and their fields stay
            // null until then.
            InitializeComponent();
        }
    }
}
