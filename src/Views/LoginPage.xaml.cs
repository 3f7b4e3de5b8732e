/*
 * Login screen that pushes the onboarding slides modally the first time it appears. On login it
 * passes the typed username and password to SettingsHelper.Credentials and then to App.GoHomePage.
 */
using System;
using Renrator.Helpers;
using Renrator.Interface;
using Renrator.Models;
using Renrator.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renrator.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        readonly LoginViewModel _viewModel;
        bool _onboardingShown;

        public LoginPage()
        {
            InitializeComponent();
            BindingContext = _viewModel = new LoginViewModel(new DependencyServiceImpl(), Navigation);
        }

        /// <summary>
        /// The onboarding slides show over the page the first time it appears, not again when they close.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (!_onboardingShown)
            {
                // The flag is set before the await, so an OnAppearing that fires while the push is
                // still running can't push a second copy.
                _onboardingShown = true;
                await _viewModel.Navigation.PushModalAsync(new OnboardingPage());
            }
        }

        async void LoginClicked(object sender, EventArgs e)
        {
            var authModel = new AuthModel { Username = userEntry.Text, Password = passwordEntry.Text };
            // This is awaited, so the Credentials call finishes before App.GoHomePage runs.
            await SettingsHelper.Credentials(authModel);
            App.GoHomePage(authModel);
        }
    }
}
