/*
 * Covers every combination of phone or tablet, portrait or landscape, and vertical or horizontal
 * cards, giving eight values, zero to seven.
 */
namespace IxreVo
{
    public enum CardLayoutSettings
    {
        PhonePortraitVerticalCards,
        PhoneLandscapeVerticalCards,
        PhonePortraitHorizontalCards,
        PhoneLandscapeHorizontalCards,
        TabletPortraitVerticalCards,
        TabletLandscapeVerticalCards,
        TabletPortraitHorizontalCards,
        TabletLandscapeHorizontalCards,
    }
}
