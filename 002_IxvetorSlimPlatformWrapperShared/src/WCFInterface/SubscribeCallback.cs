using System.Runtime.Serialization;

namespace Ixvetor.SlimPlatform.Wrapper.Shared.WCFInterface
{
    /// <summary>
    /// Registers the caller's callback channel for the job events of its session.
    /// </summary>
    [DataContract(Namespace = "http://www.backupvendor.example/")]
    public class SubscribeCallbackRequest
    {
    }

    [DataContract(Namespace = "http://www.backupvendor.example/")]
    public class SubscribeCallbackResponse
    {
    }
}
