/*
 * A popup that shows a notification's title and message. The close button first pops it off the
 * popup stack, and only after that finishes does it pass the stored link to the owner's OnClose.
 */
using System;
using Renrator.Interface;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms.Xaml;

namespace Renrator.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationPopup : PopupPage
    {
        readonly INotificationPopup _owner;
        readonly string _link;

        public NotificationPopup(INotificationPopup owner, string title, string message, string link)
        {
            InitializeComponent();
            _owner = owner;
            _link = link;
            titleLabel.Text = title;
            messageLabel.Text = message;
        }

        async void CloseClicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync();
            _owner.OnClose(_link);
        }
    }
}
