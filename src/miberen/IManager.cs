/*
 * Contract for managers, made of a single parameterless Dispose method.
 */
namespace miberen
{
    public interface IManager
    {
        void Dispose();
    }
}
