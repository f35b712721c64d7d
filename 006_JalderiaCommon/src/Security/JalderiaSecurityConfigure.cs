/*
 * Configures role-based security for this computer at setup time, using command-line arguments and
 * the current Windows identity. Initialize must run first: it takes the security arguments out of
 * the caller's command line, stores them in confArgumentList and keeps the full text in
 * fullcommandline. Configure then picks admin or agent mode from the computer role and that text.
 * Admin mode fills the shared config section (authority type and name, infrastructure id, OU
 * name), saves it, then creates roles and assigns the administrator for each authority flag. Agent
 * mode records authorization servers instead. Unconfigure undoes each configured authority flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Security.Principal;
using System.Text;
using System.Diagnostics;
using System.Reflection;
using System.Net.NetworkInformation;
using System.Globalization;

using Jalderia.Base.Errors;
using Jalderia.Base.Tracing;

using Jalderia.Common.Security.Helpers;

namespace Jalderia.Common.Security
{
    /// <summary>
    /// Jalderia RBAC configuration. Read rbac configuration from config file.
    /// </summary>
    public class JalderiaSecurityConfigure
    {
        #region Private Data

        /// <summary>
        /// Caches the identity-derived authority type. None means it has not been computed yet, and
        /// the getter never stores None, so the value is worked out at most once per instance.
        /// </summary>
        private AuthorityType identityAuthType = AuthorityType.None;
        /// <summary>
        /// Derives the authority from the domain part of the current Windows account name. NT
        /// AUTHORITY gives Workgroup, a prefix equal to the machine name (a local account) gives
        /// WindowsNt, and anything else gives Ads. Example: HOST1\bob on machine HOST1 gives
        /// WindowsNt, while CORP\bob gives Ads.
        /// </summary>
        private AuthorityType IdentityAuthorityType
        {
            get
            {
                if (identityAuthType.Equals(AuthorityType.None))
                {
                    string idPrefix = WindowsIdentity.GetCurrent().Name.Split('\\')[0];
                    if (idPrefix.Equals("NT AUTHORITY", StringComparison.InvariantCultureIgnoreCase))
                    {
                        identityAuthType = AuthorityType.Workgroup;
                    }
                    else
                    {
                        identityAuthType = String.Compare(idPrefix, Environment.MachineName, StringComparison.InvariantCultureIgnoreCase) == 0 
                            ? AuthorityType.WindowsNt 
                            : AuthorityType.Ads;
                    }
                }
                return identityAuthType;
            }
        }
        
        /// <summary>
        /// Keys that ConfigureAdmin applies. Together with nonAdminKeys they decide which arguments
        /// ParseCommandLine removes from the command line.
        /// </summary>
        private readonly string[] adminKeys = new[] { "authority", "name", "administrator", "organizationalunit", "groups" }; //required by Rbac Admin server
        /// <summary>
        /// Configure also searches the full command line for this word, ignoring case, and its
        /// presence keeps an admin server in agent mode.
        /// </summary>
        private readonly string[] nonAdminKeys = new[] { "authorization" }; //required for agents
        private readonly char[] commandSeparators = new[] { ' ', ';', ',' }; //separators in whole command line
        private readonly char[] argumentSeparators = new[] { '=' }; //separators in key\value pair
        private readonly List<KeyValuePair<string, string>> confArgumentList = new List<KeyValuePair<string, string>>(); //list with parsed arguments keys and values
        /// <summary>
        /// Collects "key value, " text for each consumed argument; it is used only for tracing in
        /// ConfigureAdmin.
        /// </summary>
        private String rbacCommandLine = "";
        /// <summary>
        /// Raw command line as passed to Initialize. Configure searches it for the ComputerRole
        /// fallback and the authorization key, and it stays empty when Initialize got nothing.
        /// </summary>
        private String fullcommandline = "";

        // default roles for initialization 
        private readonly Dictionary<string, Permission> DefaultRoles = new Dictionary<string, Permission>
            {
                { "PPR_Admins",        Permission.Administrator },
                { "PPR_BackupRestore", Permission.ReadOnly | Permission.BackupRestore | Permission.BackupOperator },
                { "PPR_OperatorGroup", Permission.ReadOnly | Permission.BackupOperator },
                { "PPR_RoleEditor",    Permission.ReadOnly | Permission.Editor },
                { "PPR_Viewer",        Permission.ReadOnly }
            };

        #endregion

        /// <summary>
        /// Traces the account name, its domain prefix, the machine name and their case-insensitive
        /// comparison. These are the same inputs IdentityAuthorityType uses, so the chosen
        /// authority can be explained from the logs.
        /// </summary>
        private void TraceIdentity(TraceSource traceSource)
        {
            traceSource.TraceMessage(TraceEventType.Information, "Windows identity name: {0}", WindowsIdentity.GetCurrent().Name);
            string idPrefix = WindowsIdentity.GetCurrent().Name.Split('\\')[0];
            traceSource.TraceMessage(TraceEventType.Information, "Prefix name: {0}", idPrefix);
            traceSource.TraceMessage(TraceEventType.Information, "Environment.MachineName: {0}", Environment.MachineName);
            int compareResult = String.Compare(idPrefix, Environment.MachineName, StringComparison.InvariantCultureIgnoreCase);
            traceSource.TraceMessage(TraceEventType.Information, "id compare result: {0}", compareResult);
        }

        #region Authority Type

        /// <summary>
        /// The Jalderia flag is added only to a real authority, and None stays None. For example Ads
        /// becomes Ads|Jalderia.
        /// </summary>
        private static AuthorityType AddJalderiaAuthorityType(AuthorityType authorityType)
        {
            if (!authorityType.Equals(AuthorityType.None))
            {
                authorityType |= AuthorityType.Jalderia;
            }
            return authorityType;
        }

        #endregion
        /// <summary>
        /// Parse command line
        /// </summary>
        /// <param name="commandLine">double quoted</param>
        public void Initialize(ref string commandLine)
        {
            // Null or whitespace input leaves both the caller's string and fullcommandline
            // unchanged.
            if(String.IsNullOrWhiteSpace(commandLine))
            {
                return;
            }
            fullcommandline = commandLine;
            // Splits on space, semicolon or comma while keeping single-quoted text in one token,
            // then removes the security arguments. Example: a=1 name='x y' z gives the tokens a=1,
            // name='x y' and z. The name argument is consumed with the value x y, and the caller
            // gets back a=1 z.
            var parseCommandLine = ParseCommandLine(ParseWithDoubleQuotes(commandLine, commandSeparators));
            // The remaining arguments are rejoined with single spaces, so original separators such
            // as ; or , come back as spaces.
            commandLine = string.Join(" ", parseCommandLine);
        }

        /// <summary>
        /// Parse command line
        /// </summary>
        /// <param name="commandLine"></param>
        public void Initialize(ref string[] commandLine)
        {
            // Array elements are already separate arguments, so no quote-aware splitting happens
            // here, only the key filtering in ParseCommandLine.
            if (commandLine == null || commandLine.Length == 0)
            {
                return;
            }
            fullcommandline = string.Join(" ", commandLine);
            commandLine = ParseCommandLine(commandLine);
        }

        /// <summary>
        /// Request from Jalderia Setup Actions tool.
        /// Asserts is agent
        /// </summary>
        /// <param name="traceSource"></param>
        /// <param name="onlyAgent"></param>
        public void Configure(TraceSource traceSource, bool onlyAgent = false)
        {
            // Security state is reset before the enabled check; when RBAC is disabled, nothing is
            // configured or saved.
            JalderiaInfrastructure.ResetRoleBasedSecurity();
            if (!SecurityModeHelper.IsSecurityEnabled(JalderiaInfrastructure.RoleBasedSecurity))
            {
                return;
            }
            traceSource.TraceMessage(TraceEventType.Information, "Start configure RBAC");

            var computerRole = ConfigurationHelpers.GetComputerRole();

            traceSource.TraceMessage(TraceEventType.Information, "Rbac: only agent {2} computer role {1} full command line was: {0}", fullcommandline, computerRole, onlyAgent);
            // Traces whether the authorization key is absent, which is the same test that decides
            // admin mode below.
            traceSource.TraceMessage(TraceEventType.Information, "Rbac: {0}", !fullcommandline.ToLower().Contains(nonAdminKeys[0].ToLower()));

            bool isAdmin;
            if (!onlyAgent)
            {
                if (computerRole == JalderiaComputerRole.Nothing) //may be RBAC requested before JalderiaComputerRole completly configured\saved
                {
                    // Falls back to a ComputerRole argument in the full command line, split on
                    // spaces only, and uses the first token that starts with ComputerRole in any
                    // case. The text after the last '=' is parsed as hexadecimal, so
                    // ComputerRole=1A gives 26. A value that cannot be parsed leaves the role as
                    // Nothing.
                    var fileArgumentsNotSplited = fullcommandline.Split(' ');
                    var computerRoleArg = fileArgumentsNotSplited.FirstOrDefault(x => x.ToLowerInvariant().StartsWith("ComputerRole".ToLowerInvariant()));
                    if (!string.IsNullOrEmpty(computerRoleArg))
                    {
                        string strComputerRole = computerRoleArg.Split(new[] { '=' }, StringSplitOptions.RemoveEmptyEntries).Last();
                        long longComputerRole;
                        if (long.TryParse(strComputerRole, NumberStyles.HexNumber, CultureInfo.CurrentCulture, out longComputerRole))
                        {
                            computerRole = (JalderiaComputerRole)longComputerRole;
                        }
                    }
                }

                //Admin server works in admin mode and Zone agent with authority key in admin mode 
                //(because administrator group will be created on both computers - on admins server and on separate group of PPR on zone agent)
                isAdmin = computerRole.HasFlag(JalderiaComputerRole.AdminServer) && !fullcommandline.ToLower().Contains(nonAdminKeys[0].ToLower());
            }
            else
            {
                // An agent-only request never configures the admin side, whatever the computer
                // role is.
                isAdmin = false; 
            }
            
            traceSource.TraceMessage(TraceEventType.Information, "RBAC: configure isAdmin {0}", isAdmin);
            // Failures are traced and rethrown, so the config section is saved only when
            // configuration succeeds.
            try
            {
                if (isAdmin)
                {
                    ConfigureAdmin(traceSource);
                }
                else
                {
                    ConfigureAgent();
                }
            }
            catch (Exception ex)
            {
                traceSource.TraceException(TraceEventType.Error, ex, "Rbac: configure failed");
                throw;
            }

            // Saves the shared config section, including any authority servers that ConfigureAgent
            // added, since ConfigureAgent does not save on its own.
            JalderiaSecurityConfigSection.Instance.Save();
        }

        /// <summary>
        /// Request from Jalderia Setup Actions tool
        /// </summary>
        /// <param name="traceSource"></param>
        public void Unconfigure(TraceSource traceSource)
        {
            // Asks the authority for each non-None flag of the stored type to unconfigure itself.
            // The config section itself is neither changed nor saved here.
            JalderiaSecurityConfigSection config = JalderiaSecurityConfigSection.Instance;

            // skip the first flag None
            foreach (AuthorityType type in EnumHelper<AuthorityType>.GetFlags(config.Authority.Type).Where(type => !type.Equals(AuthorityType.None)))
            {
                try
                {
                    // A missing authority or an exception for one flag is traced, and the loop
                    // goes on with the next flag.
                    IAuthority authority = AuthorityCreator.GetAuthority(type, traceSource);
                    if (authority != null)
                    {
                        ((IAuthorityLocalInteraction)authority).Unconfigure();
                    }
                    else
                    {
                            traceSource.TraceMessage(TraceEventType.Error, "JalderiaSecurityConfigure.Unconfigure: Cannot get authority for flag [" + type + "]");
                    }
                }
                catch (Exception e)
                {
                    traceSource.TraceMessage(TraceEventType.Error, e.Message);
                }
            }
        }

        /// <summary>
        /// Splits line at any of the separators, except inside a pair of single quotes. A quoted
        /// part, with its quotes and any text in front of it, forms one token. Empty and
        /// whitespace-only pieces are dropped. Example with '=' as the separator: name='x y' gives
        /// name and 'x y'.
        /// </summary>
        private static string[] ParseWithDoubleQuotes(string line, char[] separators)
        {
            var result = new List<string>();

            // The appended separator makes sure the last token is terminated; firstSep defaults to
            // that final position when no earlier separator is found.
            line += separators[0];
            var sb = new StringBuilder();
            while (line.Length > 0)
            {
                int firstSep = line.Length - 1;
                foreach (var i in separators)
                {
                    int idx = line.IndexOf(i);
                    if (idx > -1 && idx < firstSep)
                    {
                        firstSep = idx;
                    }
                }

                var firstQuote = line.IndexOf('\'');
                if (firstQuote == -1) firstQuote = line.Length;

                // A separator before the next quote ends an ordinary token.
                if (firstSep < firstQuote)
                {
                    if (!string.IsNullOrWhiteSpace(line.Substring(0, firstSep)))
                    {
                        result.Add(line.Substring(0, firstSep));
                    }
                    line = line.Substring(firstSep + 1, line.Length - firstSep - 1);
                    continue;
                }

                // Otherwise everything up to and including the opening quote starts the token, and
                // the text through the closing quote finishes it.
                sb.Append(line.Substring(0, firstQuote + 1));
                line = line.Substring(firstQuote + 1, line.Length - firstQuote - 1);

                var secondQuote = line.IndexOf('\'');
                sb.Append(line.Substring(0, secondQuote + 1));
                line = line.Substring(secondQuote + 1, line.Length - secondQuote - 1);

                // A quoted token is added even when empty, so '' becomes a token, unlike empty
                // ordinary pieces.
                result.Add(sb.ToString());
                sb.Clear();
            }
            return result.ToArray();
        }

        /// <summary>
        /// Arguments that don't start with a key (case-sensitive) pass through unchanged. The rest
        /// are split at '=' and must give exactly two parts, or ApplicationException is thrown. An
        /// argument is consumed only if its key text exactly equals a known key; otherwise, as with
        /// namespace=x, it is kept. A value containing '=' or ',' must be single-quoted, as in
        /// groups='A=x,B=y', to survive both this split and the command-line split.
        /// </summary>
        private string[] ParseCommandLine(IEnumerable<string> commandLine)
        {
            var newArgs = new List<string>();

            // Admin and agent keys are both consumed here, whichever mode Configure later chooses.
            var allKeys = adminKeys.Concat(nonAdminKeys).ToArray();

            foreach (var argument in commandLine)
            {
                if (!allKeys.Any(argument.StartsWith))
                {
                    newArgs.Add(argument);
                    continue;
                }

                var splitedArgument = ParseWithDoubleQuotes(argument, argumentSeparators);
                if (splitedArgument.Length != 2)
                {
                    throw new ApplicationException("Cannot parse " + argument);
                }
                // The surrounding quotes are removed from the value, so 'x y' becomes x y.
                splitedArgument[1] = splitedArgument[1].Trim('\'');

                var key = splitedArgument[0].ToLower();
                if (allKeys.Contains(key))
                {
                    // Repeated keys are all stored, in their original order.
                    confArgumentList.Add(new KeyValuePair<string, string>(key, splitedArgument[1]));
                    rbacCommandLine += string.Format("{0} {1}, ", key, splitedArgument[1]);
                    continue;
                }
                // add only these arguments what not validate RBAC arguments
                newArgs.Add(argument);
            }
            return newArgs.ToArray();
        }
        /// <summary>
        /// Configure Rbac by initalize Administrator group.
        /// Parameter for Administrator group may assign in command line or gets from current identity.
        /// Parameters for Organization Unit or workgroup gets from above mentioed source and may be auto configured.
        /// </summary>
        private void ConfigureAdmin(TraceSource traceSource)
        {
            traceSource.TraceMessage(TraceEventType.Information, "Rbac: configure admin with params: {0}", rbacCommandLine);
            traceSource.TraceMessage(TraceEventType.Information, "Rbac: full command line was: {0}", fullcommandline);
            TraceIdentity(traceSource);

            JalderiaSecurityConfigSection config = JalderiaSecurityConfigSection.Instance;
            
            // A new infrastructure id is the reversed text of a fresh GUID. It is created only
            // when none is stored, and its first three characters later go into the OU name.
            if (String.IsNullOrEmpty(config.InfrastructureId.Id))
            {
                config.InfrastructureId.Id = Reverse(Guid.NewGuid().ToString());
            }

            string adminName = string.Empty;

            bool isAuthorityRequested = false;
            bool isAuthorityNameRequested = false;
            
            string orgUnitName = string.Empty;
            string argGrOuNames = string.Empty;

            traceSource.TraceMessage(TraceEventType.Information, "Rbac: configure by argument list");
            // Applies the consumed arguments in order, so for a repeated key the last value wins.
            foreach (KeyValuePair<string, string> arg in confArgumentList)
            {
                switch (arg.Key)
                {
                    case "authority":
                        config.Authority.Type = AddJalderiaAuthorityType(ParseAuthorityType(arg.Value));
                        isAuthorityRequested = true;
                        break;
                    case "name":
                        config.Authority.Name = arg.Value;
                        isAuthorityNameRequested = true;
                        break;
                    case "administrator":
                        adminName = arg.Value;
                        break;
                    case "organizationalunit":
                        orgUnitName = arg.Value;
                        break;
                    case "groups":
                        argGrOuNames = arg.Value;
                        break;
                }
            }

            // Holds the group pairs from the groups argument in argument order. A piece without
            // exactly one '=' becomes an empty placeholder, so later pieces keep their positions,
            // because roles are matched to pairs by index. Example: Adm=ou1,bad,View=ou2 gives
            // (Adm,ou1), an empty pair, and (View,ou2).
            var grUnParameters = new List<KeyValuePair<string, string>>();
            // parsing groups and organization unit names from config - in worst case if not have we use all defaults roles

            if (!string.IsNullOrEmpty(argGrOuNames))
            {
                // management ui usualy assigns names in pairs
                string[] argGrs = argGrOuNames.Split(',');
                foreach (var argGr in argGrs)
                {
                    string[] roleParameters = argGr.Split('=');
                    if (roleParameters.Length != 2)
                    {
                        grUnParameters.Add(new KeyValuePair<string, string>(String.Empty, string.Empty));
                        continue;
                    }
                    grUnParameters.Add(new KeyValuePair<string, string>(roleParameters[0], roleParameters[1]));
                }
            }

            // Without an authority argument, the type comes from the current identity with the
            // Jalderia flag added.
            bool isIdentityAuthority = false;
            if (!isAuthorityRequested)
            {
                config.Authority.Type = AddJalderiaAuthorityType(IdentityAuthorityType);
                isIdentityAuthority = true;
                traceSource.TraceMessage(TraceEventType.Information, "Rbac: authority not set in arguments. Set up authority by identity: {0}", config.Authority.Type);
            }

            // With no administrator argument, the current Windows account becomes the
            // administrator. When the type also came from the identity, it must contain the
            // identity type, or ApplicationException is thrown.
            if (String.IsNullOrEmpty(adminName))
            {
                if (isIdentityAuthority)
                {
                    if (!config.Authority.Type.HasFlag(IdentityAuthorityType))
                    {
                        traceSource.TraceMessage(TraceEventType.Information, "Rbac: current user authority not corresponds configured authority. Authority: {0} AuthTypeByIdentity", config.Authority.Type, IdentityAuthorityType);
                        throw new ApplicationException("Current user authority not corresponds configured authority");
                    }
                }
                // Current user is like SID but its always Admin!
                adminName = WindowsIdentity.GetCurrent().Name;
            }
            // The administrator must split into exactly two parts: CORP\bob gives CORP and bob,
            // while a bare bob throws.
            string[] userNames = adminName.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries); //username has format Domain\User
            if (userNames.Length != 2)
            {
                throw new ApplicationException(String.Format("Not full username: {0}", adminName));
            }

            // The default authority name is the domain the computer is registered in when the
            // identity type is Ads, even if another authority was requested. Otherwise it is the
            // administrator's domain part.
            if (!isAuthorityNameRequested)
            {
                config.Authority.Name = IdentityAuthorityType.HasFlag(AuthorityType.Ads)
                                        ? IPGlobalProperties.GetIPGlobalProperties().DomainName
                                        : userNames[0];
                traceSource.TraceMessage(TraceEventType.Information, "Rbac: authority name not set. Set up name: {0}", config.Authority.Name);
            }

            // For Ads, the OU name is PPR_ plus the first three characters of the infrastructure
            // id, and an already stored name is kept. An organizationalunit argument always
            // overwrites it, appended after a comma, e.g. PPR_abc,argument.
            if (config.Authority.Type.HasFlag(AuthorityType.Ads))
            {
                if (string.IsNullOrEmpty(orgUnitName))
                {
                    if (String.IsNullOrEmpty(config.OrganisationUnit.Name))
                    {
                        config.OrganisationUnit.Name = string.Format("PPR_{0}", config.InfrastructureId.Id.Substring(0, 3));
                    }
                }
                else
                {
                    config.OrganisationUnit.Name = string.Format("PPR_{0},{1}", config.InfrastructureId.Id.Substring(0, 3), orgUnitName);
                }
                traceSource.TraceMessage(TraceEventType.Information, "Rbac: Set up OU name: {0}", config.OrganisationUnit.Name);
            }

            // Saved before any authority is configured, so these settings stay stored even if a
            // later step throws.
            config.Save();

            bool argumentsAreRequestedGroupNames = !String.IsNullOrEmpty(argGrOuNames);
            bool configureErrorOccured = false;

            AuthorityType authorityType = config.Authority.Type;
            // Each flag is configured on its own, e.g. Ads|Jalderia handles Ads and then Jalderia. A flag
            // without an authority is skipped.
            foreach (AuthorityType type in EnumHelper<AuthorityType>.GetFlags(authorityType))
            {
                traceSource.TraceMessage(TraceEventType.Information, "Rbac: configure authority {0}", type);
                IAuthority authority = AuthorityCreator.GetAuthority(type, traceSource);
                if (authority != null)
                {
                    // Set only when OU creation failed and no roles exist yet. Roles are then
                    // still created, and a Win32Exception follows the loop. An OU failure while
                    // roles exist is ignored, and any other JalderiaException propagates.
                    bool wouldNotCreateOg = false;
                    try
                    {
                        ((IAuthorityLocalInteraction)authority).Configure(argumentsAreRequestedGroupNames);
                    }
                    catch (JalderiaException ex)
                    {
                        if (ex.ErrorId == JalderiaErrorId.OrgUnitCreationFailed)
                        {
                            if (config.RoleItems.Count == 0)
                            {
                                wouldNotCreateOg = true;
                            }
                        }
                        else
                        {
                            throw;
                        }
                    }

                    // collect which roles we wold create
                    Dictionary<String, Permission> configurableRoles = new Dictionary<string, Permission>();

                    if (argumentsAreRequestedGroupNames)
                    {                        
                        //if roles are requested to create by arguments - remove existig roles which are not be requested to create
                        if (config.RoleItems.Count != 0)
                        {
                            // Names of roles without a group are gathered first and removed
                            // afterwards, so the collection is not changed while it is being
                            // enumerated.
                            StringBuilder sb = new StringBuilder();
                            foreach (RoleConfigElement item in config.RoleItems)
                            {
                                if (String.IsNullOrEmpty(item.Group))
                                {
                                    sb.AppendFormat("{0},", item.Name);
                                }
                            }
                            foreach (var item in sb.ToString().Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                            {
                                config.RoleItems.Remove(item);
                            }
                        }
                        configurableRoles = DefaultRoles;                            
                    }
                    else
                    {
                        // use exisiting roles if exist else use default one
                        if (config.RoleItems.Count == 0)
                        {
                            configurableRoles = DefaultRoles;
                        }
                        else
                        {
                            foreach (RoleConfigElement roleEl in config.RoleItems)
                            {
                                configurableRoles.Add(roleEl.Name, roleEl.Permission);
                            }
                        }
                    }

                    // i is the position of the current role and selects the groups pair at the
                    // same position, so the first pair names the first role, and so on. An empty
                    // placeholder pair skips its role.
                    int i = 0;
                    foreach(KeyValuePair<String,Permission> grPair in configurableRoles)
                    {
                        try
                        {
                            if (wouldNotCreateOg)
                            {
                                // Reached only when no stored roles exist, so configurableRoles is
                                // always the default set here.
                                authority.CreateRole(grPair.Key, grPair.Value, true);
                            }
                            else if (argumentsAreRequestedGroupNames)
                            {
                                if (string.IsNullOrEmpty(grUnParameters[i].Key))
                                {
                                    traceSource.TraceMessage(TraceEventType.Information, "Skip role with permission '{0}' because of empty rolename parameter", grPair.Value);
                                    i++;
                                    continue;
                                }
                                // Uses the pair's first part as the role name and its second part
                                // as the last argument, together with the default role's
                                // permission.
                                authority.CreateRole(grUnParameters[i].Key, grPair.Value, grUnParameters[i].Value);
                            }
                            else // new roles, create
                            {
                                authority.CreateRole(grPair.Key, String.Empty, grPair.Value, true);
                            }
                        }
                        catch (Exception e)
                        {
                            // An error for one role does not stop the others.
                            // GroupNotFoundAndNotCreated is informational, NotAllGroupsConfigured
                            // marks the run as failed for the checks below, and anything else is
                            // traced as an error.
                            var jalderiaException = e as JalderiaException;
                            if (jalderiaException != null && jalderiaException.ErrorId == JalderiaErrorId.GroupNotFoundAndNotCreated)
                            {
                                //It's valid behaviour
                                traceSource.TraceMessage(TraceEventType.Information, "Expected error in group creation: {0}", e.Message);
                            }
                            else if (jalderiaException != null && jalderiaException.ErrorId == JalderiaErrorId.NotAllGroupsConfigured)
                            {
                                configureErrorOccured = true;
                                traceSource.TraceMessage(TraceEventType.Information, "Expected error in group creation: {0}", e.Message);
                            }
                            else
                            {
                                traceSource.TraceException(TraceEventType.Error, e, "Unexpected error in group creation");
                            }
                        }
                        i++;
                    }

                    // Role creation failures are reported only after every role has been
                    // attempted.
                    if (wouldNotCreateOg)
                    {
                        throw new Win32Exception((int)JalderiaErrorId.OrgUnitCreationFailed, "Organizational unit creation failed.");
                    }
                    else if (!configureErrorOccured)
                    {
                        try
                        {
                            // Checks the user part of the administrator name. On failure a warning
                            // is traced and this flag ends without the administrator role being
                            // assigned, and the loop moves on to the next flag.
                            authority.ValidateAccount(userNames[1], "");
                        }
                        catch (Exception e)
                        {
                            traceSource.TraceException(TraceEventType.Warning, e, "Attempt to add system user into jalderia role");
                            continue;
                        }
                        string roleName = string.Empty;
                        // Picks the first stored role whose permission is exactly Administrator;
                        // roleName stays empty if there is none.
                        foreach (RoleConfigElement roleEl in config.RoleItems)
                        {
                            if (roleEl.Permission == Permission.Administrator)
                            {
                                roleName = roleEl.Name;
                                break;
                            }
                        }
                        //if groups and names already were configured, administrator already in list
                        if (!argumentsAreRequestedGroupNames)
                        {
                            authority.AssignRole(adminName, roleName);
                        }
                    }
                    else
                    {
                        throw new Win32Exception((int)JalderiaErrorId.NotAllGroupsConfigured, "Some groups has not been configured. Check config file");
                    }
                }
            }
        }

        /// <summary>
        /// Update agent authority servers config
        /// </summary>
        private void ConfigureAgent()
        {
            // Adds or updates one authority server for each authorization argument, given as host
            // or host:port and lowercased. The port is 0 when it is absent or not a number, so
            // Srv1:8080 gives srv1 and 8080.
            JalderiaSecurityConfigSection config = JalderiaSecurityConfigSection.Instance;
            foreach (var arg in confArgumentList)
            {
                if (arg.Key != "authorization")
                {
                    continue;
                }

                string[] nameAndPort = arg.Value.ToLower().Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                int port = 0;
                if (nameAndPort.Length > 1)
                {
                    int.TryParse(nameAndPort[1], out port);
                }
                config.AuthorityServers.AddOrUpdate(new AuthorizationServerConfigElement(nameAndPort[0], port));
            }
        }

        /// <summary>
        /// Reverses the characters for the infrastructure id; a null input stays null.
        /// </summary>
        private string Reverse(string text)
        {
            if (text == null)
            {
                return null;
            }
            char[] chArray = text.ToCharArray();
            Array.Reverse(chArray);
            return new string(chArray);
        }

        /// <summary>
        /// Parses string to AuthorityType. Checks synonims also
        /// </summary>
        /// <param name="typeToParse">string to parse</param>
        /// <returns>value from AuthorityType enum according typeToParse</returns>
        private AuthorityType ParseAuthorityType(string typeToParse)
        {
            AuthorityType result;
            // Case-insensitive. Besides names, Enum.TryParse accepts comma lists such as "Ads,
            // Jalderia" and any numeric string, whether or not it is a defined value.
            var success = Enum.TryParse(typeToParse, true, out result);
            if (!success)
            {
                // Input that Enum.TryParse rejects falls back to the synonym lookup.
                return GetEnumValueBySynonimAttribute(typeToParse);
            }
            return result;
        }

        /// <summary>
        /// Returns the first AuthorityType member whose first SynonimValueAttribute has a Value
        /// that contains the input. Members without the attribute are skipped, and when nothing
        /// matches, ApplicationException is thrown.
        /// </summary>
        private AuthorityType GetEnumValueBySynonimAttribute(string typeToParse)
        {
            Type type = typeof(AuthorityType);
            foreach (Enum value in Enum.GetValues(type))
            {
                FieldInfo field = type.GetField(value.ToString());
                var attributes = (SynonimValueAttribute[])field.GetCustomAttributes(typeof(SynonimValueAttribute), false);
                if (attributes.Length > 0 && attributes[0].Value.Contains(typeToParse))
                {
                     return (AuthorityType)value;
                }
            }
            throw new ApplicationException("Cannot parse AuthorityType from " + typeToParse);
        }
    }
}
