/*
 * On start, gives each stage a random sprite from its variations and plays a random animation,
 * storing it as a RollTarget's default animation when one exists; every list needs at least one
 * entry.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ConiferRandomizer : MonoBehaviour {
	[SerializeField]
	private List<Stage> mStages;
	
	[SerializeField]
	private List<string> mAnimations;
	
	// Use this for initialization
	protected void Start () {
		foreach (Stage stage in mStages) {
			stage.renderer.sprite = stage.variations[UnityEngine.Random.Range(0, stage.variations.Count)];	
		}
		
		var animation = mAnimations[UnityEngine.Random.Range(0, mAnimations.Count)];
		GetComponent<Animator>().Play(animation);
		var r = GetComponent<RollTarget>();
		if (r != null)
			r.defaultAnimation = animation;
	}
	
	[Serializable]
	public class Stage {
		public SpriteRenderer renderer;
		
		public List<Sprite> variations;
	}
}
