// Stand-in for the Urban Airship push plug-in's UAirship: records whether push is enabled.
public static class UAirship
{
    private static bool isPushEnabled;

    public static bool IsPushEnabled
    {
        get { return isPushEnabled; }
    }

    public static void EnablePush()
    {
        isPushEnabled = true;
    }

    public static void DisablePush()
    {
        isPushEnabled = false;
    }
}
