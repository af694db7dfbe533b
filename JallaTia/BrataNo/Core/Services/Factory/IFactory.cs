/*
 * Generic contract for objects that produce a T through Create.
 */
namespace BrataNo.Core.Services.Factory
{
    public interface IFactory<T>
    {
        T Create();
    }
}
