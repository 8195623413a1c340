namespace IxreVo
{
    /// <summary>
    /// FontScale is a float here but a double in AndroidConstants. A LineSpacingScale of 1 leaves
    /// DefaultLineSpacing unchanged.
    /// </summary>
    public static class IOSConstants
    {
        //iOS UI constants

        // Scale for all fonts globally (1 = default size, 0.5 = half, 2 = double)
        public const float FontScale = 1;
        // Default vertical distance in pixels between lines of dialog text
        public const float DefaultLineSpacing = 8;
        // Scaling factor of DefaultLineSpacing on iOS only, for device
        // consistency/similarity with other platforms
        public const float LineSpacingScale = 1;
	}
}
