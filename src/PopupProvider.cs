using UnityEngine;

/*Offers most of the sprites needed in the popups.*/

public class PopupProvider : MonoBehaviour
{
    //Background for the prefabs
    public Sprite background;

    //The size of the dialogue prepared for 3D objects without pictures
    public float heightDialogue;
    public float widthDialogue;

    //The size of the dialogue prepred for 3D ojbecs with pictures
    public float widthDialogueWithPicture;

    //The materials for the prefabs
    public Material materialText;
    public Material materialStretchbox;
    public Material materialSpeechBubble;
    public Material materialTutorialBoard;
    public Material materialChallengeTitle;
    public Material materialChallengeAmount;
    public Material materialChallengeDescription;
    public Material materialChallengeReward;
    public Material materialShadow;
    public Material materialBackground;

    //The material for the close button.
    public Material buttonMaterial;

    //The material for the upgrade popup
    public Material materialUpgradePasture;

	// border distance
	public float borderRatio;
}
