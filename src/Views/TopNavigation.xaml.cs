/*
 * A header view whose properties read and write its back and download buttons directly. A page can
 * show or hide each button and set the command it runs, and the view keeps no state of its own.
 */
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renrator.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TopNavigation : ContentView
    {
        public TopNavigation()
        {
            InitializeComponent();
        }

        /// <summary>
        /// These are plain properties, not bindable ones, so XAML can give them fixed values but
        /// not bindings.
        /// </summary>
        public bool IsVisibleBackButton
        {
            get => backButton.IsVisible;
            set => backButton.IsVisible = value;
        }

        public bool IsVisibleDownloadButton
        {
            get => downloadButton.IsVisible;
            set => downloadButton.IsVisible = value;
        }

        /// <summary>
        /// Runs on the back button.
        /// </summary>
        public ICommand Command
        {
            get => backButton.Command;
            set => backButton.Command = value;
        }

        /// <summary>
        /// Runs on the download button.
        /// </summary>
        public ICommand DownloadCommand
        {
            get => downloadButton.Command;
            set => downloadButton.Command = value;
        }
    }
}
