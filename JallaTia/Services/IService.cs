/*
 * Lifecycle contract: InitialiseService sets a service up, and DisposeService tears it down.
 */
namespace Services
{
    public interface IService
    {
        void InitialiseService();

        void DisposeService();
    }
}
