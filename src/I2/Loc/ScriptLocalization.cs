// The terms the scripts read, one property each, served by LocalizationManager from the
// "I2Languages" resource (Resources/I2Languages.txt).
namespace I2.Loc
{
    /// <summary>
    /// Each getter calls GetTranslation on every read, so no text is held in this class.
    /// </summary>
    public static class ScriptLocalization
    {
        /// <summary>
        /// The key is a string literal matching the property name, so renaming a term in the
        /// resource means changing its string here.
        /// </summary>
        public static string Button_6_Sides { get { return LocalizationManager.GetTranslation("Button_6_Sides"); } }
        public static string Button_Classic { get { return LocalizationManager.GetTranslation("Button_Classic"); } }
        public static string Buy { get { return LocalizationManager.GetTranslation("Buy"); } }
        public static string Cancel { get { return LocalizationManager.GetTranslation("Cancel"); } }
        public static string Daily_Puzzles { get { return LocalizationManager.GetTranslation("Daily_Puzzles"); } }
        public static string No_Thanks { get { return LocalizationManager.GetTranslation("No_Thanks"); } }
        public static string Notification_Message_Daily_Puzzles { get { return LocalizationManager.GetTranslation("Notification_Message_Daily_Puzzles"); } }
        public static string OK { get { return LocalizationManager.GetTranslation("OK"); } }
        /// <summary>
        /// Top-level terms have keys without a category prefix.
        /// </summary>
        public static string Reset_Progress_Confirm_Message { get { return LocalizationManager.GetTranslation("Reset_Progress_Confirm_Message"); } }

        /// <summary>
        /// The nested classes follow the term categories: the key is the category, a slash and the
        /// name, as in External/Total_Stars.
        /// </summary>
        public static class External
        {
            public static string Total_Stars { get { return LocalizationManager.GetTranslation("External/Total_Stars"); } }
        }

        /// <summary>
        /// Keys here all start with Format/.
        /// </summary>
        public static class Format
        {
            public static string Best_Score { get { return LocalizationManager.GetTranslation("Format/Best_Score"); } }
            public static string Get_Stars_To_Unlock { get { return LocalizationManager.GetTranslation("Format/Get_Stars_To_Unlock"); } }
            public static string Level_Number { get { return LocalizationManager.GetTranslation("Format/Level_Number"); } }
            public static string Puzzle_Count { get { return LocalizationManager.GetTranslation("Format/Puzzle_Count"); } }
            public static string Rate_App_Dialog_Message { get { return LocalizationManager.GetTranslation("Format/Rate_App_Dialog_Message"); } }
            public static string Rate_App_Dialog_Title { get { return LocalizationManager.GetTranslation("Format/Rate_App_Dialog_Title"); } }
            public static string Time_Trial_Result { get { return LocalizationManager.GetTranslation("Format/Time_Trial_Result"); } }
            public static string Version { get { return LocalizationManager.GetTranslation("Format/Version"); } }
        }

        /// <summary>
        /// Keys here all start with Screen_Title/.
        /// </summary>
        public static class Screen_Title
        {
            public static string Packs { get { return LocalizationManager.GetTranslation("Screen_Title/Packs"); } }
            public static string Time_Trial { get { return LocalizationManager.GetTranslation("Screen_Title/Time_Trial"); } }
        }

        /// <summary>
        /// Keys here all start with Script/.
        /// </summary>
        public static class Script
        {
            public static string New_Record { get { return LocalizationManager.GetTranslation("Script/New_Record"); } }
            public static string Puzzle_Perfect { get { return LocalizationManager.GetTranslation("Script/Puzzle_Perfect"); } }
            public static string Puzzle_Solved { get { return LocalizationManager.GetTranslation("Script/Puzzle_Solved"); } }
            public static string Sorry_No_Videos_Available { get { return LocalizationManager.GetTranslation("Script/Sorry_No_Videos_Available"); } }
            /// <summary>
            /// A term missing from the resource makes this read whatever GetTranslation returns for
            /// an unknown key.
            /// </summary>
            public static string Time_Elapsed { get { return LocalizationManager.GetTranslation("Script/Time_Elapsed"); } }
        }
    }
}
