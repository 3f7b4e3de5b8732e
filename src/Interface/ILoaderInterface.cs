/*
 * Contract for showing a titled busy indicator and hiding it again.
 */
namespace Renrator.Interface
{
    public interface ILoaderInterface
    {
        void Show(string title = "");
        void Hide();
    }
}
