/*
 * Declares a contract for objects that accept an untyped state value through UtilizeState.
 */
namespace Klinik
{
    public interface ISwitchable
    {
        void UtilizeState(object state);
    }
}
