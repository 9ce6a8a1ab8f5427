/*
 * Classifies a sprite as grass or stone by a case-sensitive exact name match against two inspector
 * lists, returning false when no entry matches.
 */
using UnityEngine;

public class ColorizeManager : MonoBehaviour {
	public string[] grassNames;
	public string[] stoneNames;

	public bool IsGrass( Sprite sprite){
		for( int i=0; i<grassNames.Length; i++){
			if( grassNames[i].Equals( sprite.name)){
				return true;
			}
		}

		return false;
	}

	public bool IsStone( Sprite sprite){
		for( int i=0; i<stoneNames.Length; i++){
			if( stoneNames[i].Equals( sprite.name)){
				return true;
			}
		}

		return false;
	}
}
