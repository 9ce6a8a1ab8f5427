/// <summary>
/// Receives the name of an animation whenever a caller reports a change.
/// </summary>
public interface IAnimationListener {
	void OnAnimationChanged(string animation);
}
