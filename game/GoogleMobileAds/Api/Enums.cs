/*
 * Enumerations for banner ad screen position and user gender.
 */
namespace GoogleMobileAds.Api
{
    public enum AdPosition
    {
        Top,
        Bottom,
    }

    public enum Gender
    {
        Unknown,
        Male,
        Female,
    }
}
