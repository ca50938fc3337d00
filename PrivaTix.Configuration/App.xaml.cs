using System.Windows;
using PrivaTix.Common;
using PrivaTix.Common.Configs;
using PrivaTix.Common.Helper;
using PrivaTix.Common.Model;
using PrivaTix.Configuration.Properties;
using PrivaTix.Mvvm.Messaging;
using PrivaTix.Mvvm.Translations;

namespace PrivaTix.Configuration {
    public partial class App : Application {
    }
}
