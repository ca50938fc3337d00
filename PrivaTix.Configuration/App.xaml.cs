using System.Windows;

namespace PrivaTix.Configuration {
    public partial class App : Application {
    }
}
