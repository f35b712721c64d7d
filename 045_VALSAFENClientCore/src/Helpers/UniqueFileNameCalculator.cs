using System;
using System.IO;

namespace VALSAFEN.Client.Core.Helpers
{
    /// <summary>
    /// Finds a free name for a file whose name is taken: "name (1).ext", "name (2).ext", ... are
    /// offered in turn to tryName until it accepts one (returns true).
    /// </summary>
    public static class UniqueFileNameCalculator
    {
        private const int MaxAttempts = 10000;

        public static void SetUniqueName(string name, Func<string, bool> tryName)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("A name is required.", nameof(name));
            if (tryName == null)
                throw new ArgumentNullException(nameof(tryName));

            var extension = Path.GetExtension(name);
            var withoutExtension = name.Substring(0, name.Length - extension.Length);
            for (var i = 1; i <= MaxAttempts; i++)
            {
                if (tryName($"{withoutExtension} ({i}){extension}"))
                    return;
            }

            throw new ArgumentException($"No unique name could be made from '{name}'.", nameof(name));
        }
    }
}
