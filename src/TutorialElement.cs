/// <summary>
/// Base class for one tutorial step. Subclasses implement Show and Hide, and call UseCallback to
/// run the optional finish callback set through SetCallback.
/// </summary>
public abstract class TutorialElement
{
	public delegate void Callback();

	public UnityEngine.Vector3 mOffset;

	private Callback mFinishCallback;

	public abstract void Show();

	public abstract void Hide();

	public void SetCallback(Callback callback)
	{
		mFinishCallback = callback;
	}

	protected void UseCallback()
	{
		if (mFinishCallback != null)
		{
			mFinishCallback();
		}
	}
}
