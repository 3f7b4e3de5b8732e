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
        public LoginPage()
        {
            InitializeComponent();
            BindingContext = new LoginViewModel(new DependencyServiceImpl(), Navigation);
        }

        async void LoginClicked(object sender, EventArgs e)
        {
            var authModel = new AuthModel { Username = userEntry.Text, Password = passwordEntry.Text };
            await SettingsHelper.Credentials(authModel);
            App.GoHomePage(authModel);
        }
    }
}
