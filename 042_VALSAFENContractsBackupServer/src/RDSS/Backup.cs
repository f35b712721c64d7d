/*
 * Defines the wire shapes for two backup-server operations, protect and protect2, in the protect
 * XML namespace. Each request or response is an unwrapped message contract whose single body
 * member holds a data-contract body class. The body element therefore carries the operation name,
 * and the body's fields appear inside it in their Order sequence. protect2 repeats every protect
 * request field and adds two long values. Its response returns a shared return code, an error text
 * and a long key, and the error text passes through a filter that strips comma-led Password=
 * fields before it is stored.
 */
#pragma warning disable 1591

namespace VALSAFEN.Contracts.BackupServer.RDSS {
    /// <summary>
    /// IsWrapped=false adds no wrapper element around the body, so the XML body holds only the
    /// protect element produced from the single body member below.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class protectRequest {
        
        /// <summary>
        /// WCF serializes this member even though it is private. Name fixes the element name the
        /// service sees, so renaming the field leaves the wire format unchanged, but changing Name
        /// or Namespace does not.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="protect", Namespace="http://www.vaultprovider.example/protect/", Order=0)]
        private VALSAFEN.Contracts.BackupServer.RDSS.protectRequestBody Body;
        
        public protectRequest() {
        }
        
        public protectRequest(VALSAFEN.Contracts.BackupServer.RDSS.protectRequestBody Body) {
            this.Body = Body;
        }
    }
	
	/// <summary>
	/// This namespace matches the one on the message member, so the body's child elements are
	/// qualified with the same protect namespace.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.vaultprovider.example/protect/")]
	public class protectRequestBody {
        /// <summary>
        /// EmitDefaultValue=false drops a member from the output while it holds its default value,
        /// so any string left null here is omitted rather than sent as an empty element.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string username;
		
		[System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
		public string password;
		
		[System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
		public string actualfile_name;
		
		[System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
		public string actualfile_path;
		
		/// <summary>
		/// Integer members do not set EmitDefaultValue=false, so they are always written, including
		/// when they are 0. The receiver sees an explicit 0 rather than a missing element.
		/// </summary>
		[System.Runtime.Serialization.DataMemberAttribute(Order=4)]
		public int actualfile_size;
		
		[System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=5)]
		public string encryptedfile_name;
		
		[System.Runtime.Serialization.DataMemberAttribute(Order=6)]
		public int encryptedfile_size;
		
		[System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=7)]
		public string encryptedfile_path;
		
		[System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=8)]
		public string clientdate;

        [System.Runtime.Serialization.DataMemberAttribute(Order=9)]
        public int isdelta;

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=10)]
        public string systemname;

        [System.Runtime.Serialization.DataMemberAttribute(Order=11)]
        public int cachefilesize;

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=12)]
        public string uniquekey;

        [System.Runtime.Serialization.DataMemberAttribute(Order=13)]
        public int iIsCompressed;
		
		/// <summary>
		/// Copies every argument into the same-named field. Because the arguments are positional,
		/// swapping two string or two int arguments still compiles but sends the values under the
		/// wrong elements.
		/// </summary>
		public protectRequestBody(string username, string password, string actualfile_name, string actualfile_path, int actualfile_size, string encryptedfile_name, int encryptedfile_size, string encryptedfile_path, string clientdate, int isdelta, string systemname, int cachefilesize, string uniquekey, int iIsCompressed) {
			this.username = username;
			this.password = password;
			this.actualfile_name = actualfile_name;
			this.actualfile_path = actualfile_path;
			this.actualfile_size = actualfile_size;
			this.encryptedfile_name = encryptedfile_name;
			this.encryptedfile_size = encryptedfile_size;
			this.encryptedfile_path = encryptedfile_path;
			this.clientdate = clientdate;
			this.isdelta = isdelta;
			this.systemname = systemname;
			this.cachefilesize = cachefilesize;
			this.uniquekey = uniquekey;
			this.iIsCompressed = iIsCompressed;
		}
	}
	
	/// <summary>
	/// Mirrors the request wrapper, with the reply body element named protectResponse.
	/// </summary>
	[System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
	public class protectResponse {
		
		[System.ServiceModel.MessageBodyMemberAttribute(Name="protectResponse", Namespace="http://www.vaultprovider.example/protect/", Order=0)]
		private VALSAFEN.Contracts.BackupServer.RDSS.protectResponseBody Body;
		
		public protectResponse() {
		}
		
		public protectResponse(VALSAFEN.Contracts.BackupServer.RDSS.protectResponseBody Body) {
			this.Body = Body;
		}
	}
	
	[System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.vaultprovider.example/protect/")]
	public class protectResponseBody {
        /// <summary>
        /// This member is written even when false, so a false result appears explicitly in the
        /// reply.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public bool protectResult;

        public protectResponseBody(bool protectResult) {
            this.protectResult = protectResult;
        }
    }
    
    /// <summary>
    /// Uses the same unwrapped layout as protectRequest, with the body element named protect2. It
    /// is built from a filled-in protect2RequestBody.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class protect2Request {

		[System.ServiceModel.MessageBodyMemberAttribute(Name = "protect2", Namespace = "http://www.vaultprovider.example/protect/", Order = 0)]
		private VALSAFEN.Contracts.BackupServer.RDSS.protect2RequestBody Body;

		public protect2Request(VALSAFEN.Contracts.BackupServer.RDSS.protect2RequestBody Body) {
			this.Body = Body;
		}
	}
	
	[System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.vaultprovider.example/protect/")]
	public class protect2RequestBody {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string username;
		
		[System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
		public string password;
		
		[System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
		public string actualfile_name;
		
		[System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
		public string actualfile_path;
		
		[System.Runtime.Serialization.DataMemberAttribute(Order=4)]
		public int actualfile_size;
		
		[System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=5)]
		public string encryptedfile_name;
		
		[System.Runtime.Serialization.DataMemberAttribute(Order=6)]
		public int encryptedfile_size;
		
		[System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=7)]
		public string encryptedfile_path;
		
		[System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=8)]
		public string clientdate;

        [System.Runtime.Serialization.DataMemberAttribute(Order=9)]
        public int isdelta;

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=10)]
        public string systemname;

        [System.Runtime.Serialization.DataMemberAttribute(Order=11)]
        public int cachefilesize;

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=12)]
        public string uniquekey;

        [System.Runtime.Serialization.DataMemberAttribute(Order=13)]
        public int iIsCompressed;

        /// <summary>
        /// The two long members come after all of protect's fields, at Orders 14 and 15, so the
        /// first fourteen elements line up with protectRequestBody. Both are always written, even
        /// when 0.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Order = 14)]
        public long lngFileSizeInBytesFromClient;

        [System.Runtime.Serialization.DataMemberAttribute(Order = 15)]
        public long lngBaselinePkForThisDelta;

        /// <summary>
        /// Takes protect's fourteen arguments in the same order and appends the two long values at
        /// the end.
        /// </summary>
        public protect2RequestBody(string username, string password, string actualfile_name, string actualfile_path, int actualfile_size, string encryptedfile_name, int encryptedfile_size, string encryptedfile_path, string clientdate, int isdelta, string systemname, int cachefilesize, string uniquekey, int iIsCompressed, long lngFileSizeInBytesFromClient, long lngBaselinePkForThisDelta) {
			this.username = username;
			this.password = password;
			this.actualfile_name = actualfile_name;
			this.actualfile_path = actualfile_path;
			this.actualfile_size = actualfile_size;
			this.encryptedfile_name = encryptedfile_name;
			this.encryptedfile_size = encryptedfile_size;
			this.encryptedfile_path = encryptedfile_path;
			this.clientdate = clientdate;
			this.isdelta = isdelta;
			this.systemname = systemname;
			this.cachefilesize = cachefilesize;
			this.uniquekey = uniquekey;
			this.iIsCompressed = iIsCompressed;
            this.lngFileSizeInBytesFromClient = lngFileSizeInBytesFromClient;
            this.lngBaselinePkForThisDelta = lngBaselinePkForThisDelta;
		}
	}
	
	[System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
	public class protect2Response {
		
		/// <summary>
		/// Unlike the other wrappers, Body is public here, so callers can read the
		/// protect2ResponseBody directly from the reply.
		/// </summary>
		[System.ServiceModel.MessageBodyMemberAttribute(Name="protect2Response", Namespace="http://www.vaultprovider.example/protect/", Order=0)]
		public VALSAFEN.Contracts.BackupServer.RDSS.protect2ResponseBody Body;
		
		public protect2Response() {
		}
		
		public protect2Response(VALSAFEN.Contracts.BackupServer.RDSS.protect2ResponseBody Body) {
			this.Body = Body;
		}
	}
	
	[System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.vaultprovider.example/protect/")]
	public class protect2ResponseBody {
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public VALSAFEN.Contracts.Shared.ReturnCode protect2Result;

		/// <summary>
		/// Backing store for argStrOutErrorDesc. It only ever holds text that has already passed
		/// through the setter's filter.
		/// </summary>
		string outError;
		[System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
		public string argStrOutErrorDesc {
			get {
				return this.outError;
			}
			// A new case-insensitive Regex is built on each assignment, and an empty string passes
			// through unchanged.
			set {
				// Each ",Password=" (any casing) and its value up to the next comma or the end
				// of the text is removed; other fields are kept. Example: "a,Password=x,b,c"
				// becomes "a,b,c".
				this.outError = value == null ? null : new System.Text.RegularExpressions.Regex(",Password=[^,]*", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Replace(value, "");
			}
		}
		
		/// <summary>
		/// This key is always written, so a value of 0 appears explicitly in the reply.
		/// </summary>
		[System.Runtime.Serialization.DataMemberAttribute(Order=2)]
		public long argLngBaselinePkInserted;
		
		public protect2ResponseBody(VALSAFEN.Contracts.Shared.ReturnCode protect2Result, string argStrOutErrorDesc, long argLngBaselinePkInserted) {
			this.protect2Result = protect2Result;
			// Assigns through the property rather than the field, so error text passed to the
			// constructor is filtered as well.
			this.argStrOutErrorDesc = argStrOutErrorDesc;
			this.argLngBaselinePkInserted = argLngBaselinePkInserted;
		}
	}
}
