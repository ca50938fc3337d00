/*
 * Starts the WPF application by hand: it shows a splash image, then creates the App, loads its
 * XAML resources and runs the message loop.
 */
using System;
using System.Windows;

namespace PrivaTix
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        #region Methods

        [STAThread]
        public static void Main()
        {
            SplashScreen splashScreen = new SplashScreen("privatixsplashscreen.png");
            // Passing true makes the splash screen close by itself once the application has
            // finished loading, so no code below has to close it.
            splashScreen.Show(true);
          
		
            App app = new App(); 
            app.InitializeComponent();
            app.Run();
        }
        #endregion
    }
}
