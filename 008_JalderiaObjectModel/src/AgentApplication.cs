/*
 * Serializable description of an agent application (its type, name and integer version); the
 * setters are internal, so only this assembly can fill it.
 */
using System;

using Jalderia.Common;

namespace Jalderia.ObjectModel
{
    [Serializable]
    public class AgentApplication
    {
        public JalderiaAgentApplicationType ApplicationType { get; internal set; }
        public string Name { get; internal set; }
        public int Version { get; internal set; }
    }
}
