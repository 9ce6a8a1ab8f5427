using UnityEngine;

/// <summary>
/// Base of the tutorials that a sheep of the flock tells (speech bubbles on its head, boards): the
/// target is a grown-up sheep near the screen centre, and without one the tutorial does not start.
/// </summary>
public abstract class SheepTutorial : Tutorial
{
	protected override bool OnStart()
	{
		return mTarget != null && base.OnStart();
	}

	public override GameObject FindTarget()
	{
		FlockManager flock = GlobalGameObjects.FlockManager;
		if (flock == null || flock.mSheeps == null)
		{
			return null;
		}
		GameObject best = null;
		float bestDistance = float.MaxValue;
		Camera camera = Camera.main;
		for (int i = 0; i < flock.mSheeps.Count; i++)
		{
			FlockSheep sheep = flock.mSheeps[i];
			if (sheep == null || sheep.IsBaby() || !IsSuitable(sheep))
			{
				continue;
			}
			float distance = camera != null ? Mathf.Abs(camera.WorldToScreenPoint(sheep.transform.position).x - camera.pixelWidth / 2f) : 0f;
			if (best == null || distance < bestDistance)
			{
				best = sheep.gameObject;
				bestDistance = distance;
			}
		}
		return best;
	}

	/// <summary>
	/// Which sheep may tell this tutorial (every one unless a subclass says otherwise).
	/// </summary>
	protected virtual bool IsSuitable(FlockSheep sheep)
	{
		return sheep.gameObject.activeInHierarchy;
	}

	protected void EnqueueBoard(string description, string animationName, int xp)
	{
		mTutorialElements.Enqueue(new TutorialElementBoard(this, description, animationName, xp));
	}

	protected static bool IsFinished<T>() where T : Tutorial
	{
		return TutorialSystem.GetInstance().IsTutorialFinished<T>();
	}
}
