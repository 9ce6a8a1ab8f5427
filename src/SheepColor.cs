/*
 * Sheep colors numbered 0 to 16 without gaps; these numbers differ from the ItemColor values in
 * ItemEnum.
 */
using UnityEngine;

public enum SheepColor {
    kBlack = 0,
	kDarkBrown = 1,
	kWhite = 2,
	kBrightGrey = 3,
	kPink = 4,
	kBrightBlue = 5,
	kBrightGreen = 6,
	kBeige = 7,
	kBlue = 8,
	kGrey = 9,
	kBrightOrange = 10,
    kBrightBrown = 11,
    kPurple = 12,
    kYellow = 13,
    kTurquois = 14,
    kDarkRed = 15,
    kDarkBlue = 16
}
