/*
 * Resolves a user session to its database Login, then that login's User, then that user's Client,
 * each method building on the previous one. A missing link at any step yields null instead of
 * throwing, so callers must check the result.
 */
using Solridex.InSync.Subsystems.Database;
using Solridex.InSync.Subsystems.Database.Entities;
using Solridex.InSync.ViewModels;

namespace Solridex.InSync
{
    static public class DatabaseSubsystemExtensions
    {
        static public Login GetLogin(this DatabaseSubsystem databaseSubsystem, UserSessionViewModel vm)
        {
            Login login;
            return (databaseSubsystem.TryGetLogin(vm.UserId, out login)) ? login : null;
        }

        /// <summary>
        /// A null login ends the chain before the user lookup is tried.
        /// </summary>
        static public User GetUser(this DatabaseSubsystem databaseSubsystem, UserSessionViewModel vm)
        {
            var login = GetLogin(databaseSubsystem, vm);
            if (login == null)
                return null;

            User user;
            if (!databaseSubsystem.TryGetUserForLogin(login.Id, out user))
                return null;

            return user;
        }

        static public Client GetClient(this DatabaseSubsystem databaseSubsystem, UserSessionViewModel vm)
        {
            var user = GetUser(databaseSubsystem, vm);
            if (user == null)
                return null;

            Client client;
            if (!databaseSubsystem.TryGetClientForUser(user.Id, out client))
                return null;

            return client;
        }
    }
}
