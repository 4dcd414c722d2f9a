/*
 * Declares a call that triggers an action named by a string.
 */
namespace SymeVex.Services.Interfaces
{
    public interface INotificationActionService
    {
        void TriggerAction (string action);
    }
}
