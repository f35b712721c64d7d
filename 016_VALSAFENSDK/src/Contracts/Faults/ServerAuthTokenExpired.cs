/*
 * Data contract with no members, so only its type carries meaning.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.Faults
{
	[DataContract]
	public class ServerAuthTokenExpired {
	}
}
