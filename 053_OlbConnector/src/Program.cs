/*
 * Reads a command and credentials from standard input, connects, signs in, then runs the chosen
 * command, exiting with 0 or a negative ErrCode. Sign-in always comes first because the backup and
 * proxy handlers read the identity it stores.
 */
using VALSAFEN.SDK;
using System;

namespace OlbConnector
{
    class Program
    {
        /// <summary>
        /// Prints any message and returns the negative code, e.g. -2 for a failed sign-in; success
        /// gives 0.
        /// </summary>
        static int HandleError(Error err)
        {
            if (err.IsErr())
            {
                if (err.GetErrMsg().Length > 0)
                {
                    Console.WriteLine(err.GetErrMsg());
                }
                return err.GetErrCodeIntValue();
            }
            return 0;
        }
        static int Main(string[] args)
        {
            try
            {
                NorvolorClient.Get().Connect();

                CommandHandler handler = null;
                int ret = 0;

                // Input order: command, login, password; proxy then reads enabled flag, address,
                // port, user, password.
                string command = Console.ReadLine();
                string login = Console.ReadLine();
                string passw = Console.ReadLine();

                switch (command)
                {
                    case "backup":
                    case "BACKUP":
                        handler = new CommandHandlerBackupNow();
                        break;

                    case "proxy":
                    case "PROXY":
                        string inputIsEnabled = Console.ReadLine();
                        string address = Console.ReadLine();
                        string portStr = Console.ReadLine();
                        string user = Console.ReadLine();
                        string password = Console.ReadLine();

                        // Only "1" enables the proxy; an unparsable or out-of-range port throws
                        // here and exits via the outer catch with -4.
                        handler = new CommandHandlerProxy(inputIsEnabled == "1", address, UInt16.Parse(portStr), user, password);
                        break;
                    // Login and any unknown command leave handler null, so only the sign-in runs.
                    case "login":
                    case "LOGIN":
                    default:
                        break;
                }



                ret = HandleError(new CommandHandlerLogin(login, passw).Handle());
                if (ret != 0)
                    return ret;

                if (handler != null)
                {
                    ret = HandleError(handler.Handle());
                    if (ret != 0)
                        return ret;
                }

            }
            catch (Exception e)
            {
                // Any other exception, such as a failed Connect, exits with ErrException (-4).
                Console.WriteLine(e.Message);
                return new Error(ErrCode.ErrException).GetErrCodeIntValue();
            }
            return 0;

        }
    }
}
