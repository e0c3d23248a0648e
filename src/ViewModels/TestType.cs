namespace Igra.ViewModels;

/// <summary>
/// Defines possible test types.
/// </summary>
public enum TestType
{
    /// <summary>
    /// Undefined type.
    /// </summary>
    Undefined = 0,
    /// <summary>
    /// A test which created by user. 
    /// </summary>
    User,
    /// <summary>
    /// An IGRA test.
    /// </summary>
    Igra,
}
