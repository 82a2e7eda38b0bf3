// Stand-in for the game's ad service: no ads are shown here, so there is no banner to hide.
public static class GSF_AdsManager
{
    public static void HideBanner() { }
}
