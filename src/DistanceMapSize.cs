/// <summary>
/// Distance map size kinds; T_UNDEFINED is -1 and the rest count up from 0.
/// </summary>
public enum DistanceMapSize
{
    T_UNDEFINED = -1,
    T_TEXT_SMALL,
    T_TEXT_BIG,
    T_NUMBER_SMALL,
    T_NUMBER_BIG
}
