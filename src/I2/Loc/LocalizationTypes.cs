/*
 * Localization data types: a byte-backed translation flag enum, a request record carrying terms,
 * text and language codes, and two mode enums.
 */
namespace I2.Loc
{
    public enum TranslationFlag : byte
    {
        AutoTranslated_Normal = 1,
        AutoTranslated_Touch = 2,
        /// <summary>
        /// 255 sets every bit of the byte, so it includes Normal 1 and Touch 2. The enum has no
        /// Flags attribute, so test bits with &amp;.
        /// </summary>
        AutoTranslated_All = 255,
    }

    public struct TranslationRequest
    {
        public string Term;
        public string Text;
        public string LanguageCode;
        public string[] TargetLanguagesCode;
        public string[] Results;
    }

    public enum eSpreadsheetUpdateMode
    {
        None = 0,
        Replace = 1,
        Merge = 2,
        AddNewTerms = 3,
    }

    public enum eTermType
    {
        Text = 0,
        Font = 1,
        Texture = 2,
        AudioClip = 3,
        GameObject = 4,
        Sprite = 5,
        Material = 6,
        Object = 7,
    }
}
