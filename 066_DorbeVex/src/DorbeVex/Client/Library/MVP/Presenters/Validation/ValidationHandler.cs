/*
 * Delegate type for a parameterless validation check that returns a bool.
 */
namespace DorbeVex.Client.Library.MVP.Presenters.Validation;

public delegate bool ValidationHandler();
