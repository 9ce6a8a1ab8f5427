/// <summary>
/// Delegate type for a parameterless callback that returns an int.
/// </summary>
public delegate int ShopItemSuccess();
