/// <summary>
/// Read with XmlSerializer from Config.xml. The initializers are the defaults for elements the file
/// leaves out and for when no file parses. Times are in seconds.
/// </summary>
public class ConfigData
{
    /// <summary>
    /// time in seconds between interstitials
    /// </summary>
    public int interstitialRequestInterval = 10 * 60;
	
	/// <summary>
	/// if set to 0, the interstitial ad provider won't be used
	/// </summary>
	public int interstitialWeightAdColony = 1;
	
	/// <summary>
	/// if set to 0, the interstitial ad provider won't be used
	/// </summary>
	public int interstitialWeightAdMob = 1;

    /// <summary>
    /// if set to 0, the interstitial ad provider won't be used
    /// </summary>
    public int interstitialWeightChartboost = 1;

    /// <summary>
    /// time in seconds between AdColony Rewarded Interstitials
    /// </summary>
    public int rewardedInterstitialRequestInterval = 60;

    /// <summary>
    /// time in seconds - after which app start timeframe first interstitial should be displayed
    /// </summary>
    public int interstitialRequestIntervalOnAppStart = 5 * 60;

	/// <summary>
	/// Has no initializer, so it stays 0 unless the file sets it.
	/// </summary>
	public int rateMeTimeout0;
	
	/// <summary>
	/// time in seconds to display the facebook popup after app start for the first time
	/// will set the next timeout values depending on user action
	/// </summary>
	public int facebookTimeout0 = 30 * 60;
	
	/// <summary>
	/// Facebook timeout if user already decided not to un-follow the CnS facebook page 
	/// </summary>
	public int facebookTimeout1 = 60 * 60 * 24;
	
	/// <summary>
	/// Facebook delay until final behaviour (will be displayed on each app start)
	/// </summary>
	public int facebookTimeout2 = 60 * 60 * 24 * 7;
	
	/// <summary>
	/// if user declined first dialog, delay until facebook popup will be displayed again
	/// </summary>
	public int rateMeTimeout1 = 30 * 60;
	
	/// <summary>
	/// will be set, if user declined second request to rate via facebook 
	/// for other to times this value will be used to reduce the amount of popups
	/// </summary>
	public int rateMeTimeout2 = 60 * 60 * 24;
	
	/// <summary>
	/// af user declined all requests to rate the app, final timeout to use
	/// 
	/// ATTENTION: currently MaxScreenshotsQueued constant in RateMeManager will be bigger than 0
	/// to prevent displaing the popup at the moment of the screenshot!
	/// </summary>
	public int rateMeTimeout3 = 60 * 60 * 24 * 3;
	
	/// <summary>
	/// relative weight of sponsorpay offerwall, if set to 0, offerwall won't be used
	/// </summary>
	public int offerWallWeightSponsorPay = 1;
	/// <summary>
	/// relative weight of supersonic offerwall, if set to 0, offerwall won't be used
	/// </summary>
	public int offerWallWeightSuperSonic = 1;

    /// <summary>
    /// delay in seconds, after which app start a reminder to remove ads will be displayed
    /// </summary>
	public int removeAdsTimeout0 = 45 * 60;
    /// <summary>
    /// 86400 and 604800 seconds.
    /// </summary>
    public int removeAdsTimeout1 = 24 * 60 * 60;
    public int removeAdsTimeout2 = 7 * 24 * 60 * 60;

    /// <summary>
    /// Lists every field for logging; a new field has to be added here to show up.
    /// </summary>
    public override string ToString()
    {
        string str = string.Empty;
        str += "interstitialInterval: " + interstitialRequestInterval + "\n";
		str += "interstitialWeightAdColony: " + interstitialWeightAdColony + "\n";
		str += "interstitialWeightAdMob: " + interstitialWeightAdMob + "\n";
		str += "interstitialWeightChartboost: " + interstitialWeightChartboost + "\n";
        str += "rewardedInterstitialRequestInterval: " + rewardedInterstitialRequestInterval + "\n";
		str += "facebookTimeout0: " + facebookTimeout0 + "\n";
		str += "facebookTimeout1: " + facebookTimeout1 + "\n";
		str += "facebookTimeout2: " + facebookTimeout2 + "\n";
        str += "rateMeTimeout0: " + rateMeTimeout0 + "\n";
		str += "rateMeTimeout1: " + rateMeTimeout1 + "\n";
		str += "rateMeTimeout2: " + rateMeTimeout2 + "\n";
		str += "rateMeTimeout3: " + rateMeTimeout3 + "\n";
		str += "offerWallWeightSponsorPay: " + offerWallWeightSponsorPay + "\n";
		str += "offerWallWeightSuperSonic: " + offerWallWeightSuperSonic + "\n";
		str += "removeAdsTimeout0: " + removeAdsTimeout0 + "\n";
        str += "removeAdsTimeout1: " + removeAdsTimeout1 + "\n";
        str += "removeAdsTimeout2: " + removeAdsTimeout2 + "\n";
        str += "interstitialRequestIntervalOnAppStart: " + interstitialRequestIntervalOnAppStart + "\n";

        return str;
    }
}
