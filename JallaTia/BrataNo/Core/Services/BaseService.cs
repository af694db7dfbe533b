/*
 * Empty abstract base whose protected constructor lets only derived services instantiate it.
 */
namespace BrataNo.Core.Services
{
    public abstract class BaseService
    {
        protected BaseService()
        {
        }
    }
}
