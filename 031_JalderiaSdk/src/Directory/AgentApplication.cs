namespace Jalderia.Sdk.Directory
{
  using System;
  using Jalderia.Base;
  using Jalderia.Common;

  /// <summary>
  /// Describes one application reported for an agent computer; values are filled in by the library,
  /// so callers can only read them.
  /// </summary>
  public class AgentApplication
  {
    /// <summary>
    /// A type of application.
    /// </summary>
    public AgentApplicationType ApplicationType {
      get;
      internal set;
    }

    /// <summary>
    /// Application name.
    /// </summary>
    public string Name {
      get;
      internal set;
    }

    /// <summary>
    /// An agent product version.
    /// Only for AgentApplicationType.JalderiaAgent is supported.
    /// </summary>
    public int Version {
      // Meaningful only when ApplicationType is AgentApplicationType.JalderiaAgent.
      get;
      internal set;
    }
  }
}
