/*
 * Bundles one highlight request as a value: the requesting object, a category bitmask, a position
 * and a screen-space flag, all set together by the constructor.
 */
using UnityEngine;

/*
 * The bitmask determines which properties of the Highlightable to use
 * */ 
public struct HighlightProperties
{
    /// <summary>
    /// Each flag is a distinct power of two, so flags combine by OR and are tested with AND;
    /// HIGHLIGHT_FLOWER | HIGHLIGHT_HEART is 320.
    /// </summary>
    public static int
        HIGHLIGHT_PROPS = 1,
        HIGHLIGHT_SHEEP_ADULT = 2,
        HIGHLIGHT_SHEEP_BABY = 4,
        HIGHLIGHT_CLOUD = 8,
        HIGHLIGHT_RESOURCE = 16,
        HIGHLIGHT_HAPPY_STAR = 32,
        HIGHLIGHT_FLOWER = 64,
        HIGHLIGHT_MUSHROOM = 128,
        HIGHLIGHT_HEART = 256,
        HIGHLIGHT_SHEEP_WITH_HAIR = 512,
        HIGHLIGHT_TOYS = 1024,
        HIGHLIGHT_RESOURCE_COLLECTED = 2048,
        HIGHLIGHT_SNOWBALL = 4096,
        HIGHLIGHT_FOOD = 8192,
        HIGHLIGHT_COLOR = 16384;


    public GameObject highlightRequester;
    public int bitmask;
    public Vector3 position;
    public bool useScreenSpace;
    
    public HighlightProperties(GameObject highlightRequester, int bitmask, Vector3 position, bool useScreenSpace)
    {
        this.highlightRequester = highlightRequester;
        this.bitmask = bitmask;
        this.position = position;
        this.useScreenSpace = useScreenSpace;
    }
}
