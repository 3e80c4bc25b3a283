namespace DG
{
    /// <summary>
    /// Packs two values into one check value for the classic score upload.
    /// </summary>
    public static class Security
    {
        /// <summary>
        /// a goes into the high 16 bits and the low 16 bits of b into the low half, e.g. (3, 1500)
        /// gives 0x000305DC.
        /// </summary>
        public static uint Merage(uint a, uint b)
        {
            return (a << 16) | (b & 0xFFFF);
        }
    }
}
