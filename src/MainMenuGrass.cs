/*
 * Gives a main menu grass tuft a random sprite from sprites when it is created, and raises the
 * renderer by 90% of the sprite's half-height above the object's origin; activation and
 * deactivation do nothing.
 */
using System;
using UnityEngine;

public class MainMenuGrass : MonoBehaviour, INullableUnityObject, IMenuBackgroundObject
{
    public Sprite[] sprites;
    
    public void CreatedBackgroundObject()
    {
        SpriteRenderer renderer = GetComponentInChildren<SpriteRenderer>();
        
        renderer.sprite = sprites[UnityEngine.Random.Range(0, sprites.Length)];
        renderer.transform.localPosition = new Vector3(0f, renderer.bounds.extents.y * 0.9f, 0f);
    }
    
    public void ActivateBackgroundObject()
    {
    }
    
    public void DeactivateBackgroundObject()
    {
    }
    
    public GameObject GetGameObject()
    {
        return gameObject;
    }
}
