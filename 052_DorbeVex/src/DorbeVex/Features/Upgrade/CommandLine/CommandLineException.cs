using System;
using System.Runtime.Serialization;

namespace DorbeVex.Features.Upgrade.CommandLine
{
    /// <summary>
    /// Exception thrown when the command line parameters could not be processed
    /// </summary>
    [Serializable]
    public class CommandLineException : ApplicationException
    {
        public CommandLineException()
        {
        }

        public CommandLineException(string message) : base(message)
        {
        }
        public CommandLineException(string message, Exception inner) : base(message, inner)
        {
        }
        /// <summary>
        /// Serialization constructor that [Serializable] exceptions need so they can be rebuilt
        /// after crossing a serialization boundary.
        /// </summary>
        protected CommandLineException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Exception for when two ore more parameters have the same name
        /// </summary>
        public static Exception ParameterWithSameNameAlreadyExists(string paramName)
        {
            // Throws here instead of returning. The Exception return type only lets a caller write
            // "throw CommandLineException.X(...)" so the compiler treats that path as ending. The
            // same holds for every factory below.
            throw new CommandLineException(string.Format(Res.CommandLineException_ParameterWithSameNameExists, paramName));
        }

        /// <summary>
        /// Exception for when a property in the CommandLine parameters object
        /// is not mapped to any command line parameter name
        /// </summary>
        public static Exception ParameterNotMapped(string paramName)
        {
            // The attribute's type name is passed as a format argument so the message names the
            // attribute the property lacks.
            throw new CommandLineException(string.Format(Res.CommandLineException_ParameterNotMapped,
                paramName, typeof(CommandLineParameterAttribute).Name));
        }

        /// <summary>
        /// Exception for when a command line parameter was given by the user 
        /// but has no mapping in the Parameter object
        /// </summary>
        public static Exception ParameterNotFound(string paramName)
        {
            throw new CommandLineException(string.Format(Res.CommandLineException_ParameterNotFound, paramName));
        }

        /// <summary>
        /// Exception for when the constructor of the Parameters object has more that one parameter
        /// </summary>
        public static Exception ToManyConstructors()
        {
            throw new CommandLineException(Res.CommandLineException_ToManyConstructors);
        }

       /// <summary>
        /// Exception for when the string value given by the user could not be 
       /// converted into the generic type as defined in the Parameter object
        /// </summary>
        public static Exception CouldNotInterpretArgument(string argumentValue, string argumentName, string argumentType, Exception exception)
        {
            // Keeps the conversion failure as the inner exception so its original cause and stack
            // stay visible.
            throw new CommandLineException(string.Format(Res.CommandLineException_CouldNotInterpretArgument,
               argumentValue, argumentName, argumentType), exception);
        }

        /// <summary>
        /// Exception for when a parameter's type does not match the expected type
        /// </summary>
        public static Exception ParametersTypeMismatch(string paramName, string expectedTypeName, string originalTypeName)
        {
            throw new CommandLineException(string.Format(Res.CommandLineException_TypeMismatch, paramName, expectedTypeName, originalTypeName));
        }

        /// <summary>
        /// Exception for when a parameter has a mandatory parameter, yet no value is given
        /// </summary>
        public static Exception MandatoryParameterNotSet(string namesJoined)
        {
            // Expects the caller to have joined the missing names into one string already.
            throw new CommandLineException(string.Format(Res.CommandLineException_MandatoryParameterIsMissing, namesJoined));
        }
    }
}
