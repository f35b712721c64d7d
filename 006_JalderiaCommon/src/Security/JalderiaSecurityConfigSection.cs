/*
 * Holds the security section of an application config file and caches it in a Lazy, so Instance
 * loads it only on first use. Refresh swaps in a new Lazy, so the next Instance read reloads the
 * file, while RemoteInstance reads a given config file anew on each call without caching. Loading
 * creates and saves an empty section when the file has none, and Save writes the section's
 * configuration back under a lock.
 */
using System;
using System.Configuration;

namespace Jalderia.Common.Security
{
    /// <summary>
    /// Implements section for enums for security storage.
    /// </summary>
    public class JalderiaSecurityConfigSection : ConfigurationSection
    {
        /// <summary>
        /// Implements XML section tag
        /// </summary>
        public const string SectionName = "JalderiaSecurity";

        /// <summary>
        /// Updating the configuration, if exist.
        /// </summary>
        public static JalderiaSecurityConfigSection Instance
        {
            get
            {
                // A Lazy built with only a factory is thread-safe in its default mode, so
                // concurrent first reads run RefreshAndGet once.
                return lazy.Value;
            }
        }

        /// <summary>
        /// Get remote instance config.
        /// </summary>
        public static JalderiaSecurityConfigSection RemoteInstance(string exePath)
        {
            return RefreshAndGet(exePath);
        }

        /// <summary>
        /// This is an instance-level lock, so Save calls are serialised only per section object;
        /// sections returned by separate loads each have their own latch.
        /// </summary>
        public readonly object GlobalLatch = new object();

        JalderiaSecurityConfigSection()
        {

        }

        public static void Refresh()
        {
            // Objects already returned by Instance are not changed, so callers must read Instance
            // again after Refresh to see reloaded values.
            lazy = new Lazy<JalderiaSecurityConfigSection>(() =>
                                           {
                                               return RefreshAndGet();
                                           });
        }

        private static JalderiaSecurityConfigSection RefreshAndGet(
            string exePath = null)
        {
            System.Configuration.Configuration conf;

            // A null or empty exePath selects the running executable's own config; any other value
            // is opened as a mapped config file.
            if (String.IsNullOrEmpty(exePath))
            {
                conf = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            }
            else
            {
                var configMap = new ExeConfigurationFileMap()
                {
                    ExeConfigFilename = exePath
                };
                conf = ConfigurationManager.OpenMappedExeConfiguration(configMap,
                    ConfigurationUserLevel.None);
            }

            // Drops the cached copy of this section, so the next ConfigurationManager read of it
            // is taken from disk again.
            ConfigurationManager.RefreshSection(SectionName);

            var securitySection = (JalderiaSecurityConfigSection)conf.Sections[SectionName];
            if (securitySection == null)
            {
                // Add section if absent
                securitySection = new JalderiaSecurityConfigSection();
                // A missing section is written to the file at once, so merely loading can change
                // the config file on disk.
                conf.Sections.Add(SectionName, securitySection);
                conf.Save();
            }

            return securitySection;
        }

        public void Save()
        {
            lock (GlobalLatch)
            {
                // CurrentConfiguration is the Configuration this section was loaded from or added
                // to, so the whole file is saved, not just this section.
                this.CurrentConfiguration.Save();
            }
        }

        #region Configuration Sections

        /// <summary>
        /// /// Section with received roles
        /// </summary>
        [ConfigurationCollection(typeof(RoleConfigElement), AddItemName = "role")]
        [ConfigurationProperty("Roles")]
        public JalderiaConfigCollection<RoleConfigElement> RoleItems
        {
            get { return (JalderiaConfigCollection<RoleConfigElement>)this["Roles"]; }
        }

        [ConfigurationProperty("Authority")]
        public JalderiaAuthorityConfigElement Authority
        {
            get { return (JalderiaAuthorityConfigElement)this["Authority"]; }
        }

        /// <summary>
        /// /// Section with received authority servers
        /// </summary>
        [ConfigurationCollection(typeof(AuthorizationServerConfigElement), AddItemName = "authorizationServer")]
        [ConfigurationProperty("AuthorityServers")]
        public JalderiaConfigCollection<AuthorizationServerConfigElement> AuthorityServers
        {
            get { return (JalderiaConfigCollection<AuthorizationServerConfigElement>)this["AuthorityServers"]; }
        }
        
        [ConfigurationProperty("InfrastructureId")]
        public JalderiaInfrastructureIdConfigElement InfrastructureId
        {
            get { return (JalderiaInfrastructureIdConfigElement)this["InfrastructureId"]; }
        }

        [ConfigurationProperty("Thumbprint")]
        public ThumbprintElement Thumbprint
        {
            get { return (ThumbprintElement)this["Thumbprint"]; }
        }

        [ConfigurationProperty("OrganisationUnit")]
        public JalderiaOuConfigElement OrganisationUnit
        {
            get { return (JalderiaOuConfigElement)this["OrganisationUnit"]; }
        }

        #endregion

        private static Lazy<JalderiaSecurityConfigSection> lazy = new Lazy<JalderiaSecurityConfigSection>(() =>
                                                                {
                                                                    return RefreshAndGet();
                                                                });
    }
}
