namespace IxreVo
{
    public static class AppConstants
    {
        //Images that are not specific to a platform alone get a unified aspect ratio here
        public const double BarcodeWidthToHeightRatio = 1.4673477564102564;
        /// <summary>
        /// Each ratio is width divided by height. For example, a flag drawn 97 units wide is about
        /// 100 units tall (97 / 0.9694).
        /// </summary>
        public const double FlagWidthToHeightRatio = 0.9693877551020408;
        /// <summary>
        /// A logo drawn 281 units wide is about 100 units tall (281 / 2.809).
        /// </summary>
        public const double E2LogoWidthToHeightRatio = 2.809090909090909;

        //Treat all devices with screen sizes up to (but not including) this value as phones; larger as tablets
        public const double phoneTabletCutoff = 7.9;

        //Card layout constants
        public const int DefaultCardFontSize = 16;
        /// <summary>
        /// DefaultCardSpacing is an int, unlike the double ratios above.
        /// </summary>
        public const int DefaultCardSpacing = 6;
    }
}
