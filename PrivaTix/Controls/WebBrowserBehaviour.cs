/*
 * Adds an attached "Html" property to the WPF WebBrowser, so a binding can hand the control an
 * HTML string and have it displayed instead of setting a URL.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace PrivaTix.Controls
{
   

   public  static class WebBrowserBehaviour
    {
       [AttachedPropertyBrowsableForType(typeof(WebBrowser))]
        public static String GetHtml(WebBrowser d)
        {
            return (String)d.GetValue(HtmlProperty);
        }
        public static void SetHtml(WebBrowser d, String value)
        {
            d.SetValue(HtmlProperty, value);
        }
        /// <summary>
        /// Registered with a change callback, so each new value set or bound to the property is
        /// passed to OnHtmlChanged.
        /// </summary>
        public static readonly DependencyProperty HtmlProperty =
            DependencyProperty.RegisterAttached("Html", typeof(String), typeof(WebBrowserBehaviour), new FrameworkPropertyMetadata(OnHtmlChanged));

        private static void OnHtmlChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WebBrowser wb = d as WebBrowser;
            if (wb != null)
            {
                 if (e.NewValue != null)
                {

                    // A plain, case-sensitive replace of every occurrence in the whole string,
                    // body text included; "ISO-8859-1" in capitals is left as it is.
                    String htmlString = e.NewValue.ToString().Replace("iso-8859-1", "utf-8");

                    // A null or empty value navigates nowhere, so the page that was shown before
                    // stays visible.
                    if (htmlString.Length > 0)
                    {
                        wb.NavigateToString(htmlString);

                    }
 

                }
            }
        }
    }
}
