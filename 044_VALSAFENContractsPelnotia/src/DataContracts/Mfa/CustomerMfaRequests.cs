/*
 * Defines two serializable request bodies, one carrying an email address and one a phone number,
 * each paired with a user name and an authentication token. Every member is marked required, so
 * the data contract serializer rejects a message that lacks any of them.
 */
#pragma warning disable 1591

namespace VALSAFEN.Contracts.Pelnotia.DataContracts.Mfa {
    
    
    /// <summary>
    /// The members have no explicit Order, so they serialize alphabetically: AuthenticationToken,
    /// EmailAddress, UserName.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class SendEmailRequest : VALSAFEN.Contracts.Shared.IAuthTokenHolder {
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public string EmailAddress {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public string AuthenticationToken {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public string UserName {
            get;
            set;
        }
    }
    
    /// <summary>
    /// This has the same shape as the email request, with PhoneNumber in place of EmailAddress.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class SendSmsRequest : VALSAFEN.Contracts.Shared.IAuthTokenHolder {
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public string PhoneNumber {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public string AuthenticationToken {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public string UserName {
            get;
            set;
        }
    }
}
