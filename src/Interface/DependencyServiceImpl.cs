using Xamarin.Forms;

namespace Renrator.Interface
{
    /// <summary>
    /// Hands on to Xamarin.Forms' DependencyService.
    /// </summary>
    public class DependencyServiceImpl : IDependencyService
    {
        public T Get<T>() where T : class
        {
            return DependencyService.Get<T>();
        }
    }
}
