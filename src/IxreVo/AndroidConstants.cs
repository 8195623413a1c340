namespace IxreVo
{
    /// <summary>
    /// FontScale is a double here but a float in IOSConstants. A scale of 1 leaves fonts at their
    /// default size.
    /// </summary>
    public static class AndroidConstants
    {
        //Android UI constants

        // Scale for all fonts globally (1 = default size, 0.5 = half-size, 2 = double)
        public const double FontScale = 1;
        // Default vertical distance in pixels between lines of dialog text
        public const float DefaultLineSpacing = 8;
        // Scaling factor of LineSpacing on Android only, for device
        // consistency/similarity with other platforms
        public const float LineSpacingScale = 1;
    }
}
