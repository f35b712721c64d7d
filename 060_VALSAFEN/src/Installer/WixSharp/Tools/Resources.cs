#region Using Directives

using System;


#endregion

namespace VALSAFEN.Installer.WixSharp.Tools;

/// <summary>
/// The resources.
/// </summary>
public class Resources
{
    /// <summary>
    /// The internal instance.
    /// </summary>
    private static EmbeddedResources _i;

    /// <summary>
    /// Initializes a new instance of the <see cref="Resources"/> class.
    /// </summary>
    protected Resources()
    {
    }

    /// <summary>
    /// Gets the internal instance.
    /// </summary>
    public static EmbeddedResources I => _i;

    /// <summary>
    /// The init.
    /// </summary>
    /// <param name="localeName">
    /// The locale name.
    /// </param>
    public static void Init(string localeName)
    {
        _i = localeName.ToLower() == "es-es"
                 ? new EmbeddedResourcesEs()
                 : new EmbeddedResourcesEn() as EmbeddedResources;
    }
}
