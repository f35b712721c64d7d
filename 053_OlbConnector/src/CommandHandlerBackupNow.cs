/*
 * Starts an online backup job through the shared client, tagging the request with the signed-in
 * identity, the current Windows account name and this process's name, and turns any exception into
 * an ErrBackupNow result carrying its message.
 */
using VALSAFEN.SDK;
using VALSAFEN.SDK.Contracts.DataContracts;
using VALSAFEN.SDK.Contracts.DataContracts.Requests;
using System.Diagnostics;
using System.Security.Principal;


namespace OlbConnector
{
    class CommandHandlerBackupNow : OlbConnector.CommandHandler
    {
        public CommandHandlerBackupNow()
        {

        }
        public override Error Handle()
        {
            try
            {
                string userName = WindowsIdentity.GetCurrent().Name;

                // GetIdentity returns whatever the login handler stored, so this must run after a
                // successful sign-in.
                var request = new RunOnlineBackupJobRequest()
                {
                    Identity = NorvolorClient.GetIdentity(),
                    WindowsUser = userName,
                    CallingProcessName = Process.GetCurrentProcess().ProcessName
                };

                NorvolorClient.Get().RunOnlineBackupJob(request);
            }
            catch(System.Exception e)
            {
                return new Error(ErrCode.ErrBackupNow, e.Message);
            }
            return Error.Ok();
        }

    }
}
