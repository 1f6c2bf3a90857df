/// <summary>
/// A callback without arguments (death callbacks, attack callbacks).
/// </summary>
public delegate void SimpleCallback();
