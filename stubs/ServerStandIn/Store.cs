// Stand-in for the vendor's account and backup databases: accounts, their backed-up files and
// versions, activations, e-mails, monitoring events and generation tokens, kept in one XML file under the stand-in's
// data folder (the uploaded file contents lie beside it, under blobs/).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace VALSAFEN.Stubs.ServerStandIn
{
    public class StoredAccount
    {
        public string UserName;
        public string Password;
        public string FirstName;
        public string Email;
        public int EntityId;
        public bool IsTrial;
        public bool IsUltraSafe;
        // Set by ChangeAccountSecurityType; Undefined until then (IsUltraSafe tells the type).
        public global::VALSAFEN.Contracts.Pelnotia.UserAccount.AccountSecurityType SecurityType;
        public string Token;
        public string EncryptionKey;
        public DateTime SignupDate;
        // 044 StorageType: 0 is the vendor's cloud, others a private storage bucket.
        public int StorageType;
        // Backup policies assigned to the account.
        public global::VALSAFEN.Contracts.Pelnotia.Policy.PolicyInfo[] Policies;
        // The features a test switches on for the account (none when null).
        public global::VALSAFEN.Contracts.Pelnotia.UserAccount.EnabledFeatures Features;
        // The image-stream (advanced folder) settings the client last set (none when null).
        public global::VALSAFEN.Contracts.Pelnotia.ImageStream.ImageStreamSettings ImageStreamSettings;
        // The bare-metal settings the client last set (none when null).
        public global::VALSAFEN.Contracts.Pelnotia.DataContracts.BareMetal.Business.BareMetalSettings BareMetalSettings;
    }

    public class StoredVersion
    {
        public long VersionId;
        public long Size;
        public DateTime ModifyDateUtc;
        public DateTime BackupDate;
        public string Hash;
        public string ServerFileName;
    }

    public class StoredFile
    {
        public long FileId;
        public string UserName;
        public string SystemName;
        public string FolderPath;
        public string FileName;
        public bool Deleted;
        public List<StoredVersion> Versions = new List<StoredVersion>();
    }

    public class StoredRecord
    {
        public string Kind;
        public string UserName;
        public string Text;
        public DateTime Date;
    }

    // An entity's account-generation token: accounts are created by token only for a token listed here.
    public class StoredGenerationToken
    {
        public string Token;
        public int EntityId;
    }

    public class StoreData
    {
        public int NextEntityId = 1000;
        public long NextId = 1;
        public string SecretKey;
        public List<StoredAccount> Accounts = new List<StoredAccount>();
        public List<StoredFile> Files = new List<StoredFile>();
        // E-mails relayed, product activations, central-management events and pings, as sent.
        public List<StoredRecord> Records = new List<StoredRecord>();
        public List<StoredGenerationToken> GenerationTokens = new List<StoredGenerationToken>();
    }

    /// <summary>
    /// One lock guards everything; each change is written back to store.xml at once.
    /// </summary>
    public class Store
    {
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(StoreData));
        private readonly string _file;
        private readonly StoreData _data;

        public Store(string folder)
        {
            Folder = folder;
            BlobFolder = Path.Combine(folder, "blobs");
            Directory.CreateDirectory(BlobFolder);
            _file = Path.Combine(folder, "store.xml");
            if (File.Exists(_file))
                using (var s = File.OpenRead(_file))
                    _data = (StoreData)Serializer.Deserialize(s);
            else
                _data = new StoreData();
            // An account written into store.xml by hand gets the token and key a new account gets.
            foreach (var account in _data.Accounts)
            {
                account.Token = string.IsNullOrEmpty(account.Token) ? Guid.NewGuid().ToString("N") : account.Token;
                account.EncryptionKey = string.IsNullOrEmpty(account.EncryptionKey) ? Convert.ToBase64String(StandIn.RandomBytes(32)) : account.EncryptionKey;
            }
        }

        public string Folder { get; }
        public string BlobFolder { get; }

        public T Read<T>(Func<StoreData, T> read)
        {
            lock (_data) return read(_data);
        }

        public T Change<T>(Func<StoreData, T> change)
        {
            lock (_data)
            {
                var result = change(_data);
                using (var s = File.Create(_file))
                    Serializer.Serialize(s, _data);
                return result;
            }
        }

        public void Record(string kind, string userName, string text)
        {
            Change(d =>
            {
                d.Records.Add(new StoredRecord { Kind = kind, UserName = userName, Text = text, Date = DateTime.UtcNow });
                return 0;
            });
        }

        public StoredAccount Find(string userName)
        {
            return Read(d => d.Accounts.FirstOrDefault(a => string.Equals(a.UserName, userName, StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>
        /// The account when the password or the token matches.
        /// </summary>
        public StoredAccount SignIn(string userName, string password, string token)
        {
            var account = Find(userName);
            if (account == null)
                return null;
            if (!string.IsNullOrEmpty(password) && password == account.Password)
                return account;
            if (!string.IsNullOrEmpty(token) && token == account.Token)
                return account;
            return null;
        }

        public string BlobPath(string serverFileName)
        {
            return Path.Combine(BlobFolder, Path.GetFileName(serverFileName));
        }

        /// <summary>
        /// A package the client uploaded to the account's physical path (packages/{user}, which
        /// GetPhysicalPath names) lies there, so two accounts may hold files of one name; else the blob.
        /// </summary>
        public string BlobPath(string userName, string serverFileName)
        {
            string package = Path.Combine(Folder, "packages", userName, Path.GetFileName(serverFileName));
            return File.Exists(package) ? package : BlobPath(serverFileName);
        }
    }
}
