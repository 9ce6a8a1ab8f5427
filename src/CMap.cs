/// <summary>
/// Character-map names used in resource paths and in language fields. LATIN equals the default that
/// GetCMap returns.
/// </summary>
public class CMap {
    public const string CHINESE_SIMPL = "chinese_simpl";
    public const string CHINESE_TRAD = "chinese_trad";
    public const string CYRILLIC = "cyrillic";
    public const string FRENCH = "french";
    public const string JAPANESE = "japanese";
    public const string KOREAN = "korean";
    public const string LATIN = "latin";
    public const string THAI = "thai";
    public const string TURKISH = "turkish";
}
