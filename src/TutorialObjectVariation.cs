/*
 * Registers as a tutorial object only when the RandomizableObject's current index equals
 * validVariation; without that component, the object stays valid.
 */
using UnityEngine;

public class TutorialObjectVariation : TutorialObject
{
	[SerializeField]
	private int validVariation;

	protected override void Start()
	{
		RandomizableObject component = GetComponent<RandomizableObject>();
		if (component != null)
		{
			isValid = component.currentIndex == validVariation;
		}
		base.Start();
	}
}
