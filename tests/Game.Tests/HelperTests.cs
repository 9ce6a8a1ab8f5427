using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Xunit;

// The jobs of the core helpers: tweens, compression of the save package, save-game values.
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
	public void TweenComponentMovesATransformToItsEnd()
	{
		GameObject target = new GameObject("Target");
		TweenComponent tween = new GameObject("Tween").AddComponent<TweenComponent>();
		tween.destroyOnFinish = false;
		tween.RunInternally(new TweenValueMove(target.transform, Vector3.zero, new Vector3(2.0f, 1.0f, 0.0f), 0.5f, Tween.TweenType.kTweenLinear));

		Engine.Run(5);
		Assert.True(tween.IsRunning());
		Assert.InRange(target.transform.localPosition.x, 0.1f, 1.9f);

		Engine.Run(20);
		Assert.False(tween.IsRunning());
		Assert.Equal(new Vector3(2.0f, 1.0f, 0.0f), target.transform.localPosition);
	}

	[Fact]
	public void CompressionRoundTripsASavePackage()
	{
		// A package as the cloud save builds it: the file count, a size per file, then the files.
		byte[] file = Encoding.UTF8.GetBytes(new string('a', 2000) + "<cloudsandsheep2></cloudsandsheep2>");
		List<byte> package = new List<byte>(BitConverter.GetBytes(1));
		package.AddRange(BitConverter.GetBytes(file.Length));
		package.AddRange(file);

		byte[] compressed = Compression.CompressBytes(package.ToArray());

		Assert.True(compressed.Length < package.Count);
		Assert.Equal(package.ToArray(), Compression.UncompressBytes(compressed));
	}

	public enum Mood
	{
		kHappy,
		kSad
	}

	[Fact]
	public void SaveGameValuesRoundTrip()
	{
		List<int> list = new List<int> { 3, 1, 2 };
		Vector3 position = new Vector3(1.5f, -2.0f, 0.25f);

		Assert.Equal(list, SaveGameValueSerializer.FromSaveGameValue(SaveGameValueSerializer.ToSaveGameValue(list), typeof(List<int>)));
		Assert.Equal(position, SaveGameValueSerializer.FromSaveGameValue(SaveGameValueSerializer.ToSaveGameValue(position), typeof(Vector3)));
		Assert.Equal(Mood.kSad, SaveGameValueSerializer.FromSaveGameValue(SaveGameValueSerializer.ToSaveGameValue(Mood.kSad), typeof(Mood)));
		Assert.Equal(new List<string> { "a;b", "c\\" }, SaveGameValueSerializer.FromSaveGameValue(SaveGameValueSerializer.ToSaveGameValue(new List<string> { "a;b", "c\\" }), typeof(List<string>)));
	}
}
