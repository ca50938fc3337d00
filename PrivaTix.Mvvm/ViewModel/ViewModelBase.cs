using PrivaTix.Mvvm.Notification;
using PrivaTix.Mvvm.Translations;

using NLog;

namespace PrivaTix.Mvvm.ViewModel
{
  /// <summary>
  /// Base of the view models: the texts of the loaded language, the symbol pictures and a logger
  /// named after the concrete class.
  /// </summary>
  public class ViewModelBase : NotificationBase
  {
    #region Members
    private static readonly Translator translator = new Translator();

    private static readonly SymbolFactory.SymbolFactory symbolFactory = new SymbolFactory.SymbolFactory();

    private Logger logger;
    #endregion

    #region Properties
    /// <summary>
    /// Translations["key"] gives the text of the loaded language.
    /// </summary>
    public Translator Translations
    {
      get { return translator; }
    }

    /// <summary>
    /// Symbols["key"] gives the path of the symbol's picture.
    /// </summary>
    public SymbolFactory.SymbolFactory Symbols
    {
      get { return symbolFactory; }
    }

    protected Logger Logger
    {
      get
      {
        if (logger == null)
        {
          logger = LogManager.GetLogger(GetType().FullName);
        }
        return logger;
      }
    }
    #endregion
  }
}
