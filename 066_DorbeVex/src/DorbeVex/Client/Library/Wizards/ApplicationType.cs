namespace DorbeVex.Client.Library.Wizards;

/// <summary>
/// None is the default, 0.
/// </summary>
public enum ApplicationType
{
	None,
	Home,
	Business
}
