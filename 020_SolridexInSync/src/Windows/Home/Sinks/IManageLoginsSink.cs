/*
 * Callback that receives a saved login record to remove.
 */
namespace Solridex.InSync.Windows.Home.Sinks
{
    public interface IManageLoginsSink
    {
        void OnRemoveLogin(Solridex.InSync.ViewModels.LoginCredentialsViewModel loginCredentials);
    }
}
