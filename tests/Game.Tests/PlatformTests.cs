/*
 * Checks that LocalizeText swaps a label's key for its text from the loaded table, keeps unknown
 * keys, and shrinks the label when unwrapped text is too wide; each test starts and ends the game.
 */
using System;
using UnityEngine;
using Xunit;

// The game's side of the platform kit: texts from the table, the kit's start-up.
public class PlatformTests : IDisposable
{
	public PlatformTests()
	{
		GameStart.Fresh();
		galrerel.Language.Load("Localization");
	}

	public void Dispose()
	{
		GameStart.End();
	}

	[Fact]
	public void LocalizeTextFillsTheLabelFromTheTable()
	{
		GameObject label = new GameObject("Label");
		CCText text = label.AddComponent<CCText>();
		text.Width = 100.0f;
		text.Text = "T_LOADING";
		LocalizeText localize = label.AddComponent<LocalizeText>();
		GameObject missing = new GameObject("Missing");
		missing.AddComponent<CCText>().Text = "T_NO_SUCH_KEY";
		missing.AddComponent<LocalizeText>();

		// One engine step lets the added components run; the second test calls Localize directly
		// instead.
		Engine.Step();

		Assert.Equal("Loading...", localize.ccText.Text);
		// A key not in the table stays as the label's text.
		Assert.Equal("T_NO_SUCH_KEY", missing.GetComponent<CCText>().Text);
	}

	[Fact]
	public void LongTextIsScaledDownToTheLabelWidth()
	{
		GameObject label = new GameObject("Label");
		CCText text = label.AddComponent<CCText>();
		// With a width of one and no wrapping, the text can only fit by scaling the label below
		// one.
		text.Width = 1.0f;
		text.WordWrap = false;
		text.Text = "T_LOADING";
		label.AddComponent<LocalizeText>().Localize();

		Assert.True(label.transform.localScale.x < 1.0f);
	}
}
