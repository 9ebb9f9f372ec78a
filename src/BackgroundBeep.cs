/*
 * Sounds console beeps on one background thread so Beep returns at once. The auto-reset event
 * folds any requests made during a beep into a single beep that follows it.
 */
using System;
using System.Threading;

namespace Common
{
	public class BackgroundBeep
	{
		private static Thread beepThread;
		private static AutoResetEvent signalBeep;
		static BackgroundBeep()
		{
			signalBeep = new AutoResetEvent(false);
			beepThread = new Thread(()=>
				{
					while (true)
					{
						signalBeep.WaitOne();
						Console.Beep(500, 400);
					}
				}, 1);
			// Set as a background thread so the endless wait loop does not keep the process alive.
			beepThread.IsBackground = true;
			beepThread.Start();
		}

		public static void Beep()
		{
			signalBeep.Set();
		}
	}
}
