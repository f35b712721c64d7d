// Stand-in for the global server's users service (wsUsers.asmx beside the client service) of the old
// CalnoNo client: GetUserIp names the data server of a login the store holds, and nothing for a
// login it does not know.
using System.ServiceModel;

namespace VALSAFEN.Stubs.ServerStandIn
{
    [XmlSerializerFormat]
    [ServiceContract(Namespace = "http://tempuri.org/")]
    public interface IWsUsers
    {
        [OperationContract(Action = "http://tempuri.org/GetUserIp")]
        string GetUserIp(string login);
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class WsUsersStandIn : IWsUsers
    {
        private readonly StandIn _host;

        public WsUsersStandIn(StandIn host)
        {
            _host = host;
        }

        public string GetUserIp(string login)
        {
            return _host.Store.Find(login) == null ? string.Empty : _host.BackupHost;
        }
    }
}
