/*
 * Contract resolving an instance by type, with T limited to reference types.
 */
namespace DALSALIN.Mobile.Services
{
    public interface IDependencyService
    {
        T Get<T>() where T : class;
    }
}
