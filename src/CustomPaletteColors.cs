/*
 * Maps each SheepColor value to a fixed, fully opaque color from a table that is built on the
 * first lookup and kept for every later call. The comparer compares two values with == and hashes
 * each one by its integer value.
 */
using System.Collections.Generic;
using UnityEngine;

public class SheepColorComparer : IEqualityComparer<SheepColor> {
    public bool Equals(SheepColor x, SheepColor y) {
        return x == y;
    }
        
    public int GetHashCode(SheepColor x) {
        return (int)x;
    }
}

public class CustomColor {
    /// <summary>
    /// Stays null until the first GetColor call fills it, so the table is built at most once.
    /// </summary>
    private static Dictionary<SheepColor, Color> mColors = null;

    public static Color GetColor(SheepColor color) {
        if (mColors == null) {
            // Each Add below uses a distinct key, because a duplicate key would make
            // Dictionary.Add throw while the table is being built.
            mColors = new Dictionary<SheepColor, Color>(new SheepColorComparer());
            mColors.Add(SheepColor.kDarkBrown, new Color32(112, 75, 50, 255));
            mColors.Add(SheepColor.kBlack, new Color32(70, 70, 70, 255));
            mColors.Add(SheepColor.kBrightGrey, new Color32(187, 187, 187, 255));
            mColors.Add(SheepColor.kPink, new Color32(255, 225, 255, 255));
            mColors.Add(SheepColor.kBrightBlue, new Color32(200, 240, 255, 255));
            mColors.Add(SheepColor.kBrightGreen, new Color32(180, 225, 110, 255));
            mColors.Add(SheepColor.kBeige, new Color32(220, 220, 175, 255));
            mColors.Add(SheepColor.kBlue, new Color32(115, 180, 220, 255));
            mColors.Add(SheepColor.kGrey, new Color32(100, 100, 100, 255));
            mColors.Add(SheepColor.kBrightOrange, new Color32(255, 220, 135, 255));
            mColors.Add(SheepColor.kWhite, new Color32(255, 255, 255, 255));
            mColors.Add(SheepColor.kBrightBrown, new Color32(173, 110, 69, 255));
            mColors.Add(SheepColor.kPurple, new Color32(180, 131, 211, 255));
            mColors.Add(SheepColor.kYellow, new Color32(255, 230, 90, 255));
            mColors.Add(SheepColor.kTurquois, new Color32(0, 255, 220, 255));
            mColors.Add(SheepColor.kDarkBlue, new Color32(38, 48, 96, 255));
            mColors.Add(SheepColor.kDarkRed, new Color32(127, 0, 55, 255));
        }
        // A SheepColor that is not listed above is not in the table, and this indexer then throws
        // KeyNotFoundException.
        return mColors[color];
    }
}
