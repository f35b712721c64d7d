using System;

namespace VALSAFEN.Client.Core.Exceptions
{
    /// <summary>
    /// The edition build assembly (VALSAFEN.Build.*.dll) named by the settings cannot be found or
    /// holds no Build type.
    /// </summary>
    [Serializable]
    public class CannotLoadBuildException : VALSAFENException
    {
        public CannotLoadBuildException(string message) : base(message)
        {
        }
    }
}
