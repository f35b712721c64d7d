namespace DorbeVex.Features.Upgrade
{
    /// <summary>
    /// The command-line messages of Upgrade.exe and its usage text.
    /// </summary>
    internal static class Res
    {
        public const string CommandLineException_ParameterWithSameNameExists = "The command line parameter name '{0}' is used more than once.";
        public const string CommandLineException_ParameterNotMapped = "The property '{0}' has no {1} naming its command line parameter.";
        public const string CommandLineException_ParameterNotFound = "Unknown command line parameter '{0}'.";
        public const string CommandLineException_ToManyConstructors = "The command line parameters class must have exactly one constructor.";
        public const string CommandLineException_CouldNotInterpretArgument = "The value '{0}' of the command line parameter '{1}' is not a valid {2}.";
        public const string CommandLineException_TypeMismatch = "The command line parameter '{0}' is a {1} in the constructor but a {2} in its property.";
        public const string CommandLineException_MandatoryParameterIsMissing = "Missing mandatory command line parameter(s): {0}.";

        public const string Usage = "Usage: Upgrade.exe /AppDir:<application folder> /Version:<installed version> [/ProductName:<installed product name>]";
    }
}
