/*
 * Stores the dependency service and navigation passed to its constructor as settable properties;
 * it has no other logic.
 */
using Renrator.Interface;
using Xamarin.Forms;

namespace Renrator.ViewModel
{
    public class LoginViewModel
    {
        public INavigation Navigation { get; set; }
        public IDependencyService DependencyService { get; set; }

        public LoginViewModel(IDependencyService service, INavigation navigation)
        {
            this.DependencyService = service;
            Navigation = navigation;
        }
    }
}
