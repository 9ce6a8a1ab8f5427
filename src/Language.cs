/// <summary>
/// Language codes added to galrerel.Language. TRAIDIONAL_CHINESE uses the language_country form
/// that GetCMap matches exactly against five-character keys.
/// </summary>
public class Language : galrerel.Language {
    public const string GERMAN = "de";
    public const string ENGLISH = "en";
    public const string FRENCH = "fr";
    public const string SPANISH = "es";
    public const string RUSSIAN = "ru";
    public const string BRAZILIAN_PORT = "pt";
    public const string ITALIAN = "it";
    public const string TURKISH = "tr";
    public const string DUTCH = "nl";
    public const string THAI = "th";
    public const string TRAIDIONAL_CHINESE = "zh_TW";
    public const string SIMPLIFIED_CHINESE = "zh";
    public const string KOREAN = "ko";
    public const string JAPANESE = "ja";
}
