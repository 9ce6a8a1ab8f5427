/*
 * Cloud size categories: single-bit values from 1 to 32, plus three negative values outside those
 * bits.
 */
namespace Cloud {
    public enum SizeCategory {
        kAdditionalSmallRainClouds = -99,
        kAdditionalBigRainClouds = -98,
        kThunderBottomPart = -97,
        kNone = 0,
        kSmall = 1 << 0,
        kMedium = 1 << 1,
        kBig = 1 << 2,
        kLarge = 1 << 3,
        kRain = 1 << 4,
        kThunder = 1 << 5,
    }
}
