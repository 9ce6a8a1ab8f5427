/// <summary>
/// Marks a type whose instances are Unity objects, so that Extensions.IsNull can tell a destroyed
/// one from a live one even through an interface reference.
/// </summary>
public interface INullableUnityObject
{
}
