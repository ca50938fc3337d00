using System;
using System.Windows;
using System.Windows.Controls;

namespace PrivaTix.Configuration.View
{
    /// <summary>
    /// Interaction logic for FontSettingsView.xaml
    /// </summary>
    public partial class FontSettingsView : UserControl
    {
        public String selected_color = "";

        public FontSettingsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Methode zur Farbauswahl.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.ColorDialog colorDialog = new System.Windows.Forms.ColorDialog();
            // Color.Name gives a known colour's name, or the ARGB value in hex for a custom
            // colour; a cancelled dialog keeps the colour chosen before.
            if (colorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                selected_color = colorDialog.Color.Name;
        }
    }
}
