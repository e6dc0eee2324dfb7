using System;
using System.Web;
using System.Windows;
using System.Windows.Navigation;
using MigrateOnTime.MVC.ViewModels;

namespace MigrateOnTime.WPF.Utility.OAuth
{
    /// <summary>
    /// Shows the service's sign-in page and catches the redirect that brings back the
    /// authorization code or the error. The caller reads them once the window closes, so it must
    /// be shown with ShowDialog.
    /// </summary>
    public partial class LoginWindow : Window
    {
        /// <summary>
        /// Where the service sends the browser after sign-in unless the view model names a
        /// RedirectUrl; the token request must name the same.
        /// </summary>
        public const string DefaultRedirectUrl = "www.telrino.com";

        public LoginWindow()
        {
            InitializeComponent();

            // ConnectViewModel is set after construction, so the page opens once the window loads.
            Loaded += (sender, e) =>
            {
                var redirectUrl = string.IsNullOrWhiteSpace(ConnectViewModel.RedirectUrl) ? DefaultRedirectUrl : ConnectViewModel.RedirectUrl;
                Browser.Navigate(string.Format(
                    "{0}/auth?response_type=code&client_id={1}&redirect_uri={2}",
                    ConnectViewModel.BaseUrl.TrimEnd('/'),
                    Uri.EscapeDataString(ConnectViewModel.ClientId ?? string.Empty),
                    Uri.EscapeDataString(redirectUrl)));
            };
        }

        public ConnectViewModel ConnectViewModel { get; set; }

        private void Browser_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            if (e.Uri == null)
            {
                return;
            }

            var query = HttpUtility.ParseQueryString(e.Uri.Query);
            if (query["code"] == null && query["error"] == null)
            {
                return;
            }

            // The redirect target need not exist: only its query is wanted.
            e.Cancel = true;
            ConnectViewModel.Code = query["code"];
            ConnectViewModel.Error = query["error"];
            // Closed after this event returns, not while the browser is still raising it.
            Dispatcher.BeginInvoke(new Action(Close));
        }
    }
}
