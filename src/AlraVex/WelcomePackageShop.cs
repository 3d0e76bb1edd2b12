namespace AlraVex
{
    /// <summary>
    /// The welcome shop is offered until its modal has been shown once; the flag is kept in
    /// player prefs.
    /// </summary>
    public static class WelcomePackageShop
    {
        public const string welcomeShopShownKey = "ppKeyWelcomeShopShown";

        public static bool CanShowWelcomeShop()
        {
            return (int)MHPlayerPrefs.GetPref(PrefType.INT, welcomeShopShownKey, 0) == 0;
        }

        public static void SetWelcomeShopModalShown(bool shown)
        {
            MHPlayerPrefs.SetPref(PrefType.INT, welcomeShopShownKey, shown ? 1 : 0);
        }
    }
}
