/// <summary>
/// The strike of a thunder cloud, as the targets it hits feel it.
/// </summary>
public static class Thunder
{
	/// <summary>
	/// Heat that a strike gives a sheep it hits: enough to warm a freezing sheep out of the cold.
	/// </summary>
	public const float HEAT = 20.0f;
}
