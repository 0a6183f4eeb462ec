// Stand-in for the Google Play billing plug-in's GoogleSkuInfo: the game reads none of its members.
public class GoogleSkuInfo
{
}
