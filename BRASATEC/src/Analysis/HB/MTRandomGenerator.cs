/*
 * Produces uniform pseudo-random numbers with the MT19937 algorithm from a 624-word state and a
 * read position in it. Seed fills the state and leaves the position at the end, so the first
 * NextUInt call regenerates the whole state before returning anything. Each later batch of 624
 * outputs triggers the next regeneration. NextDouble joins two tempered 32-bit outputs into one
 * double, so each call uses up two outputs.
 */
namespace BRASATEC.Analysis.HB
{
    /// <summary>
    /// The Mersenne Twister MT19937 pseudo-random generator.
    /// </summary>
    public class MTRandomGenerator
    {
        private const int N = 624;
        private const int M = 397;
        private const uint MatrixA = 0x9908b0df;
        private const uint UpperMask = 0x80000000;
        private const uint LowerMask = 0x7fffffff;

        private uint[] auiState = new uint[N];
        private int iIndex;

        public MTRandomGenerator()
        {
            Seed(5489);
        }

        public void Seed(int iSeed)
        {
            auiState[0] = (uint)iSeed;

            for (iIndex = 1; iIndex < N; iIndex++)
            {
                auiState[iIndex] = 1812433253u * (auiState[iIndex - 1] ^ (auiState[iIndex - 1] >> 30)) + (uint)iIndex;
            }
        }

        /// <summary>
        /// The next 32-bit output, regenerating the state every 624 outputs.
        /// </summary>
        private uint NextUInt()
        {
            uint y;

            if (iIndex >= N)
            {
                int k;

                for (k = 0; k < N - M; k++)
                {
                    y = (auiState[k] & UpperMask) | (auiState[k + 1] & LowerMask);
                    auiState[k] = auiState[k + M] ^ (y >> 1) ^ ((y & 1) * MatrixA);
                }

                for (; k < N - 1; k++)
                {
                    y = (auiState[k] & UpperMask) | (auiState[k + 1] & LowerMask);
                    // Here k + (M - N) is k - 227, so the last 227 words read from the start of
                    // the state, which the first loop has already regenerated.
                    auiState[k] = auiState[k + (M - N)] ^ (y >> 1) ^ ((y & 1) * MatrixA);
                }

                y = (auiState[N - 1] & UpperMask) | (auiState[0] & LowerMask);
                auiState[N - 1] = auiState[M - 1] ^ (y >> 1) ^ ((y & 1) * MatrixA);

                iIndex = 0;
            }

            y = auiState[iIndex++];

            y ^= y >> 11;
            y ^= (y << 7) & 0x9d2c5680;
            y ^= (y << 15) & 0xefc60000;
            y ^= y >> 18;

            return y;
        }

        /// <summary>
        /// A uniform value in [0, dMax) with 53-bit resolution.
        /// </summary>
        public double NextDouble(double dMax)
        {
            // a keeps 27 bits and b keeps 26, so a·2^26 + b is a 53-bit integer below 2^53.
            // Dividing it by 2^53 gives a value in [0, 1) before scaling by dMax.
            ulong a = NextUInt() >> 5, b = NextUInt() >> 6;
            return (a * 67108864.0 + b) / 9007199254740992.0 * dMax;
        }
    }
}
