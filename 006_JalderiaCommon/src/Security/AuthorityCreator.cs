/*
 * Creates IAuthority implementations by reflection. The AssemblyLoadAttribute on an AuthorityType
 * value names an assembly file next to the executing assembly and a class inside it. That class is
 * instantiated with the trace source, credential delegates and event logger as constructor
 * arguments. AuthorityType.None yields null, and every failure surfaces as ApplicationException.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Jalderia.Common.Security
{
    public static class AuthorityCreator
    {
        public static IAuthority GetAuthority(AuthorityType type, TraceSource traceSource)
        {
            return GetAuthority(type, traceSource, null, null, null);
        }

        public static IAuthority GetAuthority(AuthorityType type, TraceSource traceSource, 
            Func<IJalderiaCredentialsProvider> credProvider, Func<IJalderiaCredentialsManager> credManager,
            Func<string, string, JalderiaEventSeverity, JalderiaEventType, object, JalderiaEventId, object[], long> logEvent)
        {
            // None is the only type that returns null instead of throwing.
            if (type == AuthorityType.None)
            {
                return null;
            }

            // The argument order must match a public constructor of the implementation that takes
            // these four values. The two-argument overload passes null for the last three.
            var constructorArguments = new object[]{traceSource, credProvider, credManager, logEvent};
            IAuthority newAuthority;
            try
            {
                Assembly adsAssebmly;
                var implementationType = GetAuthorityAssemblyTypeByInterface(type, typeof(IAuthority), out adsAssebmly);
                newAuthority = (IAuthority)adsAssebmly.CreateInstance(
                    implementationType.FullName, true, BindingFlags.CreateInstance, null, constructorArguments, null, null);
            }
            catch(Exception ex)
            {
                // Wraps load, lookup and constructor failures, including those thrown by
                // GetAuthorityAssemblyTypeByInterface, and keeps the original as the inner
                // exception.
                throw new ApplicationException("Cannot create IAuthority object with type " + type, ex);
            }
            if (newAuthority == null)
            {
                throw new ApplicationException("Cannot create IAuthority object with type " + type);
            }
            return newAuthority;
        }

        private static Type GetAuthorityAssemblyTypeByInterface(AuthorityType authorityType, Type interfaceType, out Assembly assembly)
        {
            var assemblyAttributes = authorityType.GetEnumValueAttribute<AssemblyLoadAttribute, AuthorityType>();
            if (assemblyAttributes == null || assemblyAttributes.Length == 0)
            {
                throw new ApplicationException(string.Format("AssemblyLoadAttribute not set on AuthorityType.{0}", authorityType));
            }

            var assemblyAttribute = assemblyAttributes[0];

            // The assembly name is resolved against the directory of the executing assembly, not
            // the current working directory.
            var executablePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            var assemblyFile = Path.Combine(executablePath, assemblyAttribute.AssemblyName);

            assembly = Assembly.LoadFrom(assemblyFile);
            // A match needs both the exact full name from the attribute and assignability to the
            // requested interface. Only the first match is used.
            var types = assembly.GetAssemblyTypes().Where(
                assType => assType.FullName == assemblyAttribute.FullClassName && interfaceType.IsAssignableFrom(assType))
                .ToArray();
            if (types.Length == 0)
            {
                throw new ApplicationException(
                    string.Format("There is no calsses in assembly {0} with name {1} implements IAuthority for type {2}",
                    assemblyFile, assemblyAttribute.FullClassName, authorityType));
            }
            return types[0];
        }
    }
}
