using Igra.ViewModels;

namespace Igra.Accessors;

/// <summary>
/// Provides access to a session from some other class
/// </summary>
public static class SessionAccessor
{
    /// <summary>
    /// Set from outside; null until it is assigned.
    /// </summary>
    public static SessionViewModel Instance { get; set; }
}
