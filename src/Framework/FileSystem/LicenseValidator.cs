/*
 * Runs a seed/challenge handshake with a Licenser. Each attempt fetches a seed, derives a
 * challenge from it and the current date, and asks the licenser to accept the pair, pausing
 * between failed attempts.
 */
using System;
using System.Runtime.InteropServices;


namespace NORLETEC.Framework.FileSystem
{
	[ComVisible(false)]
	internal class LicenseValidator
	{
		public static uint ComputeChallenge(uint seed)
		{
			// C..Bit (16)Zero or nonzero 
			var cBit = (seed & 0x400) >> 10;

			// M..Month (4)1 (Jan) to 12 (Dec) 
			uint month = (uint)DateTime.Now.Month;

			// D..JulianDate (9)1 to 365/366 
			uint dayOfYear = (uint)DateTime.Now.DayOfYear;

			switch (cBit)
			{
				case 0:
					{
						seed ^= 0x7FFFFFFF;
						// Since month + dayOfYear is at least 2, the divisor is never zero. For
						// example, seed 0 becomes 0x7FFFFFFF, and a divisor of 64 gives 33554431.
						uint temp0 = (seed / (month + dayOfYear));
						return temp0;
					}
				case 1:
					{
						uint temp1 = (seed / (month + dayOfYear));
						return temp1;
					}
			}
			throw new ApplicationException();
		}

		public static bool Validate(int retryCount, int retryDelay)
		{
			var licenser = new Licenser();

			bool licensed = false;
			// A retryCount of zero or less skips the loop and reports false.
			for (int i = 0; !licensed && i < retryCount; i++)
			{

				uint seed = licenser.GetSeed();
				uint challenge = ComputeChallenge(seed);

				licensed = licenser.ChallengeSeed(seed, challenge);

				if (licensed)
				{
					break;
				}

				// It sleeps after every failed attempt, the last included, so three failures
				// through Validate() take about 1.5 seconds.
				System.Threading.Thread.Sleep(retryDelay);
			}

			return licensed;
		}

		public static bool Validate()
		{
			return Validate(3, 500);
		}
	}
}
