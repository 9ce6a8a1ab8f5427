using System;
using UnityEngine;
using Xunit;

// The jobs of the core helpers: tweens of the first commit's tween values.
public class HelperTests : IDisposable
{
	public HelperTests()
	{
		Engine.Reset();
	}

	public void Dispose()
	{
		Engine.Reset();
	}

	[Fact]
	public void TweenComponentScalesThenTurnsATransformToItsEnd()
	{
		Transform target = new GameObject("Target").transform;
		TweenComponent tween = new GameObject("Tween").AddComponent<TweenComponent>();
		tween.destroyOnFinish = false;
		tween.RunInternally(new TweenValueScale(target, Vector3.one, new Vector3(2.0f, 2.0f, 2.0f), 0.5f, Tween.TweenType.kTweenLinear),
			new TweenValueRotate(target, new Vector3(0.0f, 0.0f, 350.0f), new Vector3(0.0f, 0.0f, 10.0f), 0.5f, Tween.TweenType.kTweenLinear));

		Engine.Run(8);
		Assert.True(tween.IsRunning());
		Assert.InRange(target.localScale.x, 1.1f, 1.9f);

		Engine.Run(10);
		Assert.Equal(new Vector3(2.0f, 2.0f, 2.0f), target.localScale);
		// The turn takes the short way through 0, never back through 180.
		Assert.True(target.localEulerAngles.z > 340.0f || target.localEulerAngles.z < 20.0f);

		Engine.Run(20);
		Assert.False(tween.IsRunning());
		Assert.Equal(10.0f, target.localEulerAngles.z, 2);
	}
}
