/*
 * Flag options for enumeration. NoSiblings is bit 3 (8), and the EnumOptions_ members take bits 0,
 * 1, 2 and 4, so none overlap.
 */
using System;

namespace Jalderia.Base
{
  [Flags]
  public enum EnumOptions
  {
    None = 0,
    NoSiblings = 1 << 3,

    HostView = 0x10000,
    FolderView = 0x20000,
    DatastoreView = 0x40000,
    EnumOptions_EnumStopAtVirtualApp = 0x1,
    EnumOptions_EnumFromBottom = 0x2,
    EnumOptions_EnumFromCertainItem = 0x4,
    EnumOptions_EnumFromTop = 0x10,
  }
}
