/*
 * Holds the identifier strings for every achievement; they are matched exactly against identifiers
 * returned by the social gaming service and those stored in save games.
 */
using UnityEngine;

/// <summary>
/// Has only const members; AchievementManager registers each one in Awake with a step count, so a
/// new constant does nothing until it is added there as well.
/// </summary>
public class Achievements : MonoBehaviour
{
    /// <summary>
    /// Values are compared with string.Equals, so any change in spelling or case breaks the link to
    /// both service data and saved progress for that achievement.
    /// </summary>
    public const string         SKY_SCRAPER = "grp.com.hg.cloudsandsheep2.skyscraper";
    public const string         SHEAR_LEADER = "grp.com.hg.cloudsandsheep2.shearleader";
    public const string         SHEEP_COUNTER = "grp.com.hg.cloudsandsheep2.sheepcounter";
    public const string         WOOLY_JUMPER = "grp.com.hg.cloudsandsheep2.woolyjumper";
    public const string         WOOLY_LOOPING = "grp.com.hg.cloudsandsheep2.woolylooping";
    public const string         I_DONT_GIVE_A_LAMB = "grp.com.hg.cloudsandsheep2.idontgivealamb";
    public const string         SHEEP_IMPACT = "grp.com.hg.cloudsandsheep2.sheepimpact";
    public const string         I_LOVE_EWE = "grp.com.hg.cloudsandsheep2.iloveewe";
    public const string         SHEEP_HAPPENS = "grp.com.hg.cloudsandsheep2.sheephappens";
    public const string         CLOUD_BURST = "grp.com.hg.cloudsandsheep2.cloudburst";
    public const string         RAIN_MAKER = "grp.com.hg.cloudsandsheep2.rainmaker";
    public const string         SHEEP_HIT_THE_FAN = "grp.com.hg.cloudsandsheep2.sheephitthefan";
    public const string         LAWN_MOWER = "grp.com.hg.cloudsandsheep2.lawnmower";
    public const string         BAAD_HATTER = "grp.com.hg.cloudsandsheep2.baadhatter";
    public const string         PAINTING_BY_NUMBERS = "grp.com.hg.cloudsandsheep2.paintingbynumbers";
    public const string         CAPTAIN_BLACKBAA = "grp.com.hg.cloudsandsheep2.captainblackbaa";
    public const string         BILLY_THE_SHEEP = "grp.com.hg.cloudsandsheep2.billythesheep";
    public const string         SHEEP_WEEK = "grp.com.hg.cloudsandsheep2.sheepweek";
    public const string         GOD_OF_THUNDER = "grp.com.hg.cloudsandsheep2.godofthunder";
    public const string         ART_COLLECTOR = "grp.com.hg.cloudsandsheep2.artcollector";

    /// <summary>
    /// In Awake NOT_A_MOMENT_TOO_SOON needs 1 step and THE_GOOD_SHEPHERD needs 100.
    /// </summary>
    public const string         NOT_A_MOMENT_TOO_SOON = "grp.com.hg.cloudsandsheep2.notamomenttoosoon";
    public const string         THE_GOOD_SHEPHERD = "grp.com.hg.cloudsandsheep2.thegoodshepherd";

    /// <summary>
    /// SNOWMAN_SQUAD needs 11 steps and MINI_SNOWMAN a single one.
    /// </summary>
    public const string         SNOWMAN_SQUAD = "grp.com.hg.cloudsandsheep2.snowmansquad";
    public const string         MINI_SNOWMAN = "grp.com.hg.cloudsandsheep2.minisnowman";

    /// <summary>
    /// Both of these need 100 steps.
    /// </summary>
    public const string         CONIFERS = "grp.com.hg.cloudsandsheep2.conifers";
    public const string         GREAT_EGG_HUNT = "grp.com.hg.cloudsandsheep2.greategghunt";

    /// <summary>
    /// One-step achievement, registered last in Awake.
    /// </summary>
    public const string         ADVENTURER = "grp.com.hg.cloudsandsheep2.adventurer";
}
