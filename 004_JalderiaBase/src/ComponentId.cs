/*
 * Bit flags naming server and client components as 64-bit values, so one value can combine several
 * components. Components marked External carry bit 31, 0x80000000, on top of their own bit.
 */
using System;

namespace Jalderia.Base
{
  [Serializable]
  [Flags]
  public enum ComponentId : long
  {
    // Server and Client Components

    Unknown                 = 0x0L,

    Directory               = 0x1L,
    EventManager            = 0x2L,
    Agent                   = 0x4L,
    EsxAgent                = 0x8L,
    TaskManager             = 0x10L,
    StorageAttendant        = 0x20L,
    InstallationServer      = 0x40L,
    TransportClient         = 0x100L,
    TransportServer         = 0x200L,
    TransportTestAgent      = 0x400L,
    ScriptAgent             = 0x800L,
    ReportManager           = 0x1000L,
    Settings                = 0x2000L,
    CredentialsProvider     = 0x4000L,
    MailClient              = 0x8000L,
    CredentialsManager      = 0x10000L,

    /// <summary>
    /// Equals 0x80020000, which is bit 17 plus External; Scheduler below takes the same bit 17
    /// without External.
    /// </summary>
    QTWizard                = 0x20000L | External, // DO NOT CHANGE

    TransportEchoIO         = 0x40000L,
    ComponentManager        = 0x80000L,
    VimSdk                  = 0x100000L,

    TestComponent           = 0x200000L,
    AgentEmulator           = 0x400000L,

    /// <summary>
    /// Equals 0x80400000, so it contains AgentEmulator's bit, and a HasFlag test for AgentEmulator
    /// is true on it.
    /// </summary>
    RecoveryAssistant       = 0x400000L | External, // DO NOT CHANGE

    MessageBus              = 0x800000L,
    WakeOnLanAssistant      = 0x1000000L,

    SibStorage              = 0x2000000L,
    LicenseManager          = 0x4000000L,

    External                = 0x80000000L,
    EsxAutotest             = 0x200000000L,
    NfsServer               = 0x400000000L,
    ComputerEnvironment     = 0x800000000L,
    BlockMounter            = 0x1000000000L,
        /// <summary>
        /// Takes 0x80, a bit left free between InstallationServer and TransportClient.
        /// </summary>
        Eventix = 0x80,
        Scheduler = 0x20000,
    }
}
