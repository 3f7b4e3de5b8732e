/*
 * Resolves a service instance of reference type T by its type.
 */
namespace Renrator.Interface
{
    public interface IDependencyService
    {
        T Get<T>() where T : class;
    }
}
