/*
 * Account tiers stored as a byte; each Description attribute holds a display name, such as
 * "UltraSafe Max".
 */
using System.ComponentModel;
namespace DorbeVex.Client.Library.Core.User {
    public enum AccountType : byte {
        [Description ( "Regular" )]
        Regular = 0x0,
        [Description ( "UltraSafe" )]
        Ultrasafe = 0x1,
        [Description ( "UltraSafe Max" )]
        UltrasafeMax = 0x2
    }
}
