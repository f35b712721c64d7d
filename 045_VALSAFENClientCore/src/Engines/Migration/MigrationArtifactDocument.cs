using System;
using VALSAFEN.SharedContext.Logging;

namespace VALSAFEN.Client.Core.Engines.Migration
{
    /// <summary>
    /// One named, UTF-8 text document inside a packed artifact.
    /// </summary>
    public class MigrationArtifactDocument
    {
        public MigrationArtifactDocument(string name, string content)
        {
            // A name is required; content may be empty but not null.
            Name = Guard.AgainstNullOrEmpty(name, nameof(name));
            Content = Guard.AgainstNull(content, nameof(content));
        }

        public string Name { get; }

        public string Content { get; }
    }
}
