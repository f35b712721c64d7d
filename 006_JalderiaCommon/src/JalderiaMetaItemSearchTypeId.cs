/*
 * Numbers the kinds of metadata items on a long base, and 17 has no name here. The upper-case
 * names alias existing members, so AGENT_APP compares equal to Application.
 */
namespace Jalderia.Common {
    public enum JalderiaMetaItemSearchTypeId : long {
        None = 0,
        Application = 1,
        Volume = 2,
        Folder = 3,
        File = 4,
        Partition = 5,
        Exchange2K7StorageGroup = 6,
        Exchange2K10Database = 7,
        HyperVVirtualMachine = 8,
        Exchange2K7Database = 9,
        ExchangeMailbox = 10,
        MsSqlServerInstance = 11,
        MsSqlServerDatabase = 12,
        vSphereVirtualMachine = 13,
        SharePointComponent = 14,
        VolumeFromArchive = 15,
        HyperVVirtualMachineSnapshot = 16,
        vSphereInventoryObject = 18,
        VirtualSession = 19,
        ExchangeFolder = 20,
        ExchangeMailItem = 21,
        // The same types under the names the object model uses.
        AGENT_APP = Application,
        EXCHANGE_DATABASE = Exchange2K10Database,
        EXCHANGE_MAILBOX = ExchangeMailbox,
        ESX_VM = vSphereVirtualMachine,
        ESX_FOLDER = vSphereInventoryObject,
        /// <summary>
        /// GRT_BACKUP_SET is the one upper-case name with its own value, 22, which comes right
        /// after ExchangeMailItem.
        /// </summary>
        GRT_BACKUP_SET = 22,
    }
}
