namespace Beldera
{
    public static class CaMath
    {
        /// <summary>
        /// Modulo that stays positive, e.g. mod(-1, 30) is 29.
        /// </summary>
        public static int mod(int value, int modulus)
        {
            int r = value % modulus;
            return r < 0 ? r + modulus : r;
        }
    }
}
