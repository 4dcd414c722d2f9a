/*
 * Declares a platform hook that shows a message string as a toast.
 */
namespace SymeVex.Interfaces
{
    public interface IToast
    {
        void MakeToast(string message);
    }
}
