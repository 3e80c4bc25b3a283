namespace Sa
{
    /// <summary>
    /// Ad ids of the full-screen ads at the end of a level; FT5 is the one the ranking panels'
    /// PlayAd5 passes as 68.
    /// </summary>
    public static class AdPos
    {
        public const int FT5 = 68;
    }
}
