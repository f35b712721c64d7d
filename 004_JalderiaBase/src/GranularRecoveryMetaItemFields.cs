/*
 * Granular recovery item fields. Beyond the shared codes 1 to 4, each value packs a number in the
 * upper 16 bits and a type code in the lower 16.
 */
namespace Jalderia.Base
{
  public enum GranularRecoveryMetaItemFields
  {
    Name = 1,
    Text = 2,
    Container = 3,
    HasSubitems = 4,
    MessageClass = 26 << 16 | 0x1F,
    SubmitTime = 57 << 16 | 0x40,
    SentRepresentingName = 66 << 16 | 0x1F,
    SenderName = 3098 << 16 | 0x1F,
    DisplayBcc = 3586 << 16 | 0x1F,
    DisplayCc = 3587 << 16 | 0x1F,
    DisplayTo = 3588 << 16 | 0x1F,
    DeliveryTime = 3590 << 16 | 0x40,
    /// <summary>
    /// For example, 3592 is 0xE08, so 3592 &lt;&lt; 16 | 0x3 gives 0x0E080003.
    /// </summary>
    MessageSize = 3592 << 16 | 0x3,
    HasAttach = 3611 << 16 | 0xB,
    ContentCount = 13826 << 16 | 0x3,
    ContainerClass = 13843 << 16 | 0x1F,
  }
}
