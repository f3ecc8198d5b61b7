/*
 * Holds the ScreenId values that screens pass to the screen stack's Push and PopUntil; each id is
 * built from a string key.
 */
namespace DiscoDave
{
    public static class Screens
    {
        public static FENBENOR.ScreenId Scene = new FENBENOR.ScreenId("Scene");
        public static FENBENOR.ScreenId MainMenu = new FENBENOR.ScreenId("MainMenu");
        public static FENBENOR.ScreenId Gameplay = new FENBENOR.ScreenId("Gameplay");
        public static FENBENOR.ScreenId Pause = new FENBENOR.ScreenId("Pause");
        public static FENBENOR.ScreenId GameOver = new FENBENOR.ScreenId("GameOver");
        public static FENBENOR.ScreenId Revive = new FENBENOR.ScreenId("Revive");
        public static FENBENOR.ScreenId CharacterIAP = new FENBENOR.ScreenId("CharacterIAP");
        public static FENBENOR.ScreenId CharacterUnlock = new FENBENOR.ScreenId("CharacterUnlock");
        public static FENBENOR.ScreenId Shop = new FENBENOR.ScreenId("Shop");
        /// <summary>
        /// Field names and keys can differ: Gift uses the key FreeGift, and the tutorial ids below
        /// use numbered keys.
        /// </summary>
        public static FENBENOR.ScreenId Gift = new FENBENOR.ScreenId("FreeGift");
        public static FENBENOR.ScreenId Cheats = new FENBENOR.ScreenId("Cheats");
        public static FENBENOR.ScreenId RewardedVideo = new FENBENOR.ScreenId("RewardedVideo");
        public static FENBENOR.ScreenId Localization = new FENBENOR.ScreenId("Localization");
        /// <summary>
        /// Tutorial ids map to keys Tutorial0, Tutorial1 and Tutorial2 in the order controls,
        /// rules, combos.
        /// </summary>
        public static FENBENOR.ScreenId TutorialControls = new FENBENOR.ScreenId("Tutorial0");
        public static FENBENOR.ScreenId TutorialRules = new FENBENOR.ScreenId("Tutorial1");
        public static FENBENOR.ScreenId TutorialCombos = new FENBENOR.ScreenId("Tutorial2");
    }
}
