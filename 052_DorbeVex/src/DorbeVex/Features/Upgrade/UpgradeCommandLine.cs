using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using DorbeVex.Features.Upgrade.CommandLine;

namespace DorbeVex.Features.Upgrade
{
    /// <summary>
    /// The command line of Upgrade.exe: /AppDir:folder /Version:installed-version [/ProductName:name]
    /// ('-' for '/' and '=' for ':' work too). The constructor's parameters are mandatory; the
    /// other named properties are optional.
    /// </summary>
    public class UpgradeCommandLine
    {
        public UpgradeCommandLine(
            [CommandLineParameter("AppDir")] string appDir,
            [CommandLineParameter("Version")] Version version)
        {
            AppDir = appDir;
            Version = version;
        }

        /// <summary>
        /// The folder of the installed application.
        /// </summary>
        [CommandLineParameter("AppDir")]
        public string AppDir { get; }

        /// <summary>
        /// The version that is installed now, the one to upgrade from.
        /// </summary>
        [CommandLineParameter("Version")]
        public Version Version { get; }

        /// <summary>
        /// The product name of the installed version.
        /// </summary>
        [CommandLineParameter("ProductName")]
        public string ProductName { get; set; }

        /// <summary>
        /// Maps the arguments onto a new UpgradeCommandLine; throws a CommandLineException when
        /// they do not fit.
        /// </summary>
        public static UpgradeCommandLine Parse(string[] args)
        {
            Type type = typeof(UpgradeCommandLine);
            ConstructorInfo[] constructors = type.GetConstructors();
            if (constructors.Length != 1)
            {
                throw CommandLineException.ToManyConstructors();
            }

            var properties = new Dictionary<string, PropertyInfo>(StringComparer.OrdinalIgnoreCase);
            foreach (PropertyInfo property in type.GetProperties())
            {
                var attribute = property.GetCustomAttribute<CommandLineParameterAttribute>();
                if (attribute == null)
                {
                    throw CommandLineException.ParameterNotMapped(property.Name);
                }
                foreach (string name in attribute.Names)
                {
                    if (properties.ContainsKey(name))
                    {
                        throw CommandLineException.ParameterWithSameNameAlreadyExists(name);
                    }
                    properties.Add(name, property);
                }
            }

            ParameterInfo[] parameters = constructors[0].GetParameters();
            foreach (ParameterInfo parameter in parameters)
            {
                foreach (string name in NamesOf(parameter))
                {
                    if (properties.TryGetValue(name, out PropertyInfo property) && property.PropertyType != parameter.ParameterType)
                    {
                        throw CommandLineException.ParametersTypeMismatch(name, parameter.ParameterType.Name, property.PropertyType.Name);
                    }
                }
            }

            var values = new Dictionary<PropertyInfo, object>();
            foreach (string arg in args ?? new string[0])
            {
                int separator = arg.IndexOfAny(new[] { ':', '=' });
                string name = separator > 1 && (arg[0] == '/' || arg[0] == '-') ? arg.Substring(1, separator - 1) : arg;
                if (!properties.TryGetValue(name, out PropertyInfo property))
                {
                    throw CommandLineException.ParameterNotFound(name);
                }
                string value = arg.Substring(separator + 1);
                try
                {
                    values[property] = property.PropertyType == typeof(Version)
                        ? Version.Parse(value)
                        : Convert.ChangeType(value, property.PropertyType, CultureInfo.InvariantCulture);
                }
                catch (Exception ex)
                {
                    throw CommandLineException.CouldNotInterpretArgument(value, name, property.PropertyType.Name, ex);
                }
            }

            var arguments = new object[parameters.Length];
            var missing = new List<string>();
            for (int i = 0; i < parameters.Length; i++)
            {
                PropertyInfo given = NamesOf(parameters[i]).Where(properties.ContainsKey).Select(name => properties[name]).FirstOrDefault(values.ContainsKey);
                if (given == null)
                {
                    missing.Add(string.Join("|", NamesOf(parameters[i])));
                }
                else
                {
                    arguments[i] = values[given];
                }
            }
            if (missing.Count > 0)
            {
                throw CommandLineException.MandatoryParameterNotSet(string.Join(", ", missing));
            }

            var result = (UpgradeCommandLine)constructors[0].Invoke(arguments);
            foreach (var value in values.Where(value => value.Key.CanWrite))
            {
                value.Key.SetValue(result, value.Value);
            }
            return result;
        }

        private static string[] NamesOf(ParameterInfo parameter)
        {
            var attribute = parameter.GetCustomAttribute<CommandLineParameterAttribute>();
            return attribute == null ? new string[0] : attribute.Names;
        }
    }
}
