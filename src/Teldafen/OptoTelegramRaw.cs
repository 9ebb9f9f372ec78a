/*
 * Turns one fixed-width text telegram of tab-separated hex fields into raw numbers and derives
 * scaled physical values from them. UpdateFromString checks the frame and an 8-bit additive
 * checksum, then unwraps the 24-bit volume and 32-bit timestamp counters into longs. Those
 * counters depend on the last values that the caller passes by ref, so successive telegrams of one
 * stream must share those variables and arrive in order. ToString formats one line from the stored
 * fields, the previous telegram and the static test start time, which all instances share.
 */
using System;
using System.Globalization;
using System.Linq;

namespace Common.Teldafen
{
    public class OptoTelegramRaw
    {
        /// <summary>
        /// We have a fractional timestamp of the form 1234.0000 and the 4 decimal digits are the TestStartTimestamp used to mark the start of the next test.
        /// </summary>
        public static decimal TestStartTimestampDec;

        /// <summary>
        /// CreateSpecificCulture("DE") gives German formatting, so the decimal values in ToString
        /// print with a comma as the decimal separator.
        /// </summary>
        private static CultureInfo culture = CultureInfo.CreateSpecificCulture("DE");

        /// <summary>
        /// The 42 characters are laid out as follows: EMF 0-5, tab 6, magnetic field 7-10, tab 11,
        /// flow 12-15, tab 16, volume 17-22, tab 23, impedance 24-27, tab 28, timestamp 29-36, tab
        /// 37, checksum 38-39 and CR LF 40-41.
        /// </summary>
        public static readonly int Length = 42;

        /// <summary>
        /// Set by UpdateFromString, UpdateFromStringDummy or SetFlags; Label and ToString branch on
        /// it.
        /// </summary>
        public OptoTelegramFlags Flags;

        public DateTime DateTime;

        public float RefFlow;
        public int Counter;

        public int EmfRaw;
        public short MagneticFieldRaw;
        public short FlowRaw;
        public uint VolumeRaw;
        /// <summary>
        /// The unwrapped 64-bit form of the 24-bit VolumeRaw, which keeps growing past the point
        /// where the raw field rolls over.
        /// </summary>
        public long VolumeRawExt;
        public short Impedance;
        public uint Timestamp;
        /// <summary>
        /// The unwrapped 64-bit form of the 32-bit Timestamp, built the same way as VolumeRawExt.
        /// </summary>
        public long TimestampExt;

        public byte CheckSum;

        /// <summary>
        /// EmfRaw is already sign-extended, so an EmfRaw of -1000 gives -3.33e-4.
        /// </summary>
        public double EMF()
        {
            //    1  uV EMFraw  Every emfRaw step represents 0,333 uV
            return 3.33e-7 * this.EmfRaw;
        }

        public double MagneticField()
        {
            //    2  B  mT
            return this.MagneticFieldRaw;
        }

        /// <summary>
        /// Calculate the flow from the raw flow value.
        /// </summary>
        /// <param name="scalingFactor">allows for a scaling factor of the calibration to accommodate the inclusion of steel beads or other fluids with special properties.</param>
        /// <returns>flow as a double</returns>
        public double Flow(double scalingFactor)
        {
            //    3  Flow  0.225*FlowRaw
            return 0.225 * scalingFactor * this.FlowRaw;
        }

        /// <summary>
        /// Uses the unwrapped VolumeRawExt, not VolumeRaw; with a factor of 1, a VolumeRawExt of
        /// 16000 gives 1.0.
        /// </summary>
        public double Volume(double scalingFactor)
        {
            //    4  mL Volume  6.25e-5*VolumeRaw [in mL] + 0 [offset]
            return 6.25e-5 * scalingFactor * this.VolumeRawExt;
        }

        public int FlipTime()
        {
            //    5  Impedance
            return this.Impedance;
        }

        /// <summary>
        /// A decimal keeps the 1/8192 fraction exact, so 4096 gives 0.5 and 8192 gives 1.
        /// </summary>
        public decimal TimestampDec()
        {
            //    6  s Timestamp  Measured time value in 1/8192 s steps
            return this.TimestampExt / 8192m;
        }

        public double VolumeDelta(double scalingFactor, OptoTelegramRaw previous)
        {
            // With no previous telegram the delta is 0, as for the first line of a series.
            return (previous == null) ? 0 : (this.Volume(scalingFactor) - previous.Volume(scalingFactor));
        }

        public decimal TimeDelta()
        {
            // The offset from the static TestStartTimestampDec, so every instance measures against
            // the same start time.
            return this.TimestampDec() - TestStartTimestampDec;
        }

        public string Label()
        {
            // Only the two test marker flags produce a label; every other flag gives an empty
            // string.
            if (Flags == OptoTelegramFlags.OK_TestStart)
                return "####  start test  ####";
            else if (Flags == OptoTelegramFlags.OK_TestEnd)
                return "####  end of test  ####";
            else
                return String.Empty;
        }

        public OptoTelegramRaw()
        {
        }

        /// <summary>
        /// DateTime, Counter and RefFlow are written before validation, so a rejected telegram
        /// still keeps them. When isLog is true, the CR LF check at positions 40 and 41 is skipped,
        /// but the length must still be at least 42.
        /// </summary>
        public bool UpdateFromString(string telegram, int counter, float refFlow, ref long volumeRawExtLast, ref long timestampExtLast, bool isLog = false)
        {
            DateTime = DateTime.Now;
            Counter = counter;
            RefFlow = refFlow;

            // The null and length tests come first so that the short-circuit keeps the indexes
            // below from going out of range.
            if ((telegram == null || telegram.Length < Length)
                || telegram[6] != '\t' || telegram[11] != '\t' || telegram[16] != '\t'
                || telegram[23] != '\t' || telegram[28] != '\t' || telegram[37] != '\t'
                || (!isLog 
                        && (telegram[40] != '\r' || telegram[41] != '\n')
                        ))
            {
                Flags = OptoTelegramFlags.InvalidTelegram;
                return false;
            }
            else
            {
                bool emfParsed, magParsed, flowParsed, volumeParsed, impedanceParsed, timestampParsed, checksumParsed;

                // Parsing HEX string into variables
                // EMF, with sign
                uint emfU;
                emfParsed = uint.TryParse(telegram.Substring(0, 6),
                    NumberStyles.HexNumber, CultureInfo.CurrentCulture, out emfU);
                // Sign-extends the 24-bit field: a value above 0x7FFFFF has 2^24 subtracted, the
                // uint wraps, and the int cast yields a negative number, so FFFFFF becomes -1. If
                // parsing fails, emfU stays 0.
                if (emfU > 0x7FFFFF)
                    emfU -= 0b100000000_00000000_00000000;
                this.EmfRaw = (int)emfU;
                // A hex parse into short reads 8000-FFFF as negative, so FFFF gives -1; the same
                // holds for flow and impedance.
                magParsed = short.TryParse(telegram.Substring(7, 4),
                    NumberStyles.HexNumber, CultureInfo.CurrentCulture, out this.MagneticFieldRaw);
                flowParsed = short.TryParse(telegram.Substring(12, 4),
                    NumberStyles.HexNumber, CultureInfo.CurrentCulture, out this.FlowRaw);
                volumeParsed = uint.TryParse(telegram.Substring(17, 6),
                    NumberStyles.HexNumber, CultureInfo.CurrentCulture, out this.VolumeRaw);
                impedanceParsed = short.TryParse(telegram.Substring(24, 4),
                    NumberStyles.HexNumber, CultureInfo.CurrentCulture, out this.Impedance);
                timestampParsed = uint.TryParse(telegram.Substring(29, 8),
                    NumberStyles.HexNumber, CultureInfo.CurrentCulture, out this.Timestamp);
                checksumParsed = byte.TryParse(telegram.Substring(38, 2),
                    NumberStyles.HexNumber, CultureInfo.CurrentCulture, out this.CheckSum);

                // Check sum
                byte checksum = 0;
                // Adds characters 0 to 37 as bytes, including the tab at 37, and wraps modulo 256,
                // which is then compared with the parsed two-digit checksum.
                for (int idx = 0; idx < Length - 4; ++idx)
                    checksum += (byte)telegram[idx];

                bool success = emfParsed && magParsed && flowParsed 
                    && volumeParsed && impedanceParsed && timestampParsed && checksumParsed 
                    && checksum == CheckSum;

                // The ref counters change only for a valid telegram, so a bad one leaves the
                // unwrapping state untouched.
                if (success)
                {
                    // Tweak VolumeRawExt / TimestampExt

                    long newVolumeRawExtLast = (volumeRawExtLast & -0x1000000L) + VolumeRaw;
                    // The candidate keeps the upper bits of the last value and replaces the low 24
                    // bits. Whichever of the candidate, +2^24 or -2^24 lies within 0x800000 of the
                    // last value wins. For example, if the last value is 0xFFFFF0 and the raw
                    // value is 0x10, the candidate 0x10 is too far away, but 0x1000010 is 0x20
                    // away, so it is chosen.
                    if (Math.Abs(newVolumeRawExtLast - volumeRawExtLast) <= 0x800000)
                        VolumeRawExt = volumeRawExtLast = newVolumeRawExtLast;
                    else if (Math.Abs(newVolumeRawExtLast + 0x1000000 - volumeRawExtLast) <= 0x800000)
                        VolumeRawExt = volumeRawExtLast = newVolumeRawExtLast + 0x1000000;
                    else if (Math.Abs(newVolumeRawExtLast - 0x1000000 - volumeRawExtLast) <= 0x800000)
                        VolumeRawExt = volumeRawExtLast = newVolumeRawExtLast - 0x1000000;
                    else
                        VolumeRawExt = volumeRawExtLast = newVolumeRawExtLast;

                    // The same unwrapping as for volume, with 32-bit low bits and a half range of
                    // 0x80000000.
                    long newTimestampExtLast = (timestampExtLast & -0x100000000L) + Timestamp;
                    if (Math.Abs(newTimestampExtLast - timestampExtLast) <= 0x80000000)
                        TimestampExt = timestampExtLast = newTimestampExtLast;
                    else if (Math.Abs(newTimestampExtLast + 0x100000000 - timestampExtLast) <= 0x80000000)
                        TimestampExt = timestampExtLast = newTimestampExtLast + 0x100000000;
                    else if (Math.Abs(newTimestampExtLast - 0x100000000 - timestampExtLast) <= 0x80000000)
                        TimestampExt = timestampExtLast = newTimestampExtLast - 0x100000000;
                    else
                        TimestampExt = timestampExtLast = newTimestampExtLast;
                }

                Flags = success ? OptoTelegramFlags.OK : OptoTelegramFlags.InvalidTelegram;
                return success;
            }
        }

        /// <summary>
        /// Checks the same frame, always requiring CR LF, and verifies the checksum, but parses no
        /// data fields and leaves Counter and the unwrapped counters unchanged.
        /// </summary>
        public bool UpdateFromStringDummy(string telegram)
        {
            DateTime = DateTime.Now;
            RefFlow = 0;

            if ((telegram == null || telegram.Length < Length)
                || telegram[6] != '\t' || telegram[11] != '\t' || telegram[16] != '\t'
                || telegram[23] != '\t' || telegram[28] != '\t' || telegram[37] != '\t'
                || telegram[40] != '\r' || telegram[41] != '\n')
            {
                Flags = OptoTelegramFlags.InvalidTelegram;
                return false;
            }
            else
            {
                bool checksumParsed;

                // Parsing HEX string into variables
                checksumParsed = byte.TryParse(telegram.Substring(38, 2),
                    NumberStyles.HexNumber, CultureInfo.CurrentCulture, out this.CheckSum);

                // Check sum
                byte checksum = 0;
                for (int idx = 0; idx < Length - 4; ++idx)
                    checksum += (byte)telegram[idx];

                bool success = checksumParsed && checksum == CheckSum;

                Flags = success ? OptoTelegramFlags.OK : OptoTelegramFlags.InvalidTelegram;
                return success;
            }
        }

        public void SetFlags(OptoTelegramFlags flags)
        {
            this.Flags = flags;
        }

        public string ToString(double scalingFactor, OptoTelegramRaw previous)
        {
            // Error flags return fixed text without any fields. Any other flag prints the time,
            // counter, raw hex fields, derived values, RefFlow times 1000, the volume and time
            // deltas, the scaling factor and the label, separated by tabs.
            if (this.Flags == OptoTelegramFlags.SyncError)
            {
                return "Sychronization error";
            }
            else if (this.Flags == OptoTelegramFlags.InvalidTelegram)
            {
                return "Invalid telegram";
            }
            else
            {
                // Masking to 24 bits prints a negative EMF as its original 6-digit hex field.
                // Milliseconds are padded to 3 digits, so 5 ms prints as 005.
                return String.Format("{0}:{1}:{2}.{3}\t{4} :\t{5}\t{6}\t{7}\t{8}\t{9}\t{10}\t{11}\t{12}\t{13}\t{14}\t{15}\t{16}\t{17}\t{18}\t{19}\t{20}\t{21}\t{22}",
                    DateTime.Hour.ToString("D2"), DateTime.Minute.ToString("D2"), DateTime.Second.ToString("D2"), DateTime.Millisecond.ToString("D3"),
                    this.Counter,
                    (this.EmfRaw&0xFFFFFF).ToString("X6"), this.MagneticFieldRaw.ToString("X4"), this.FlowRaw.ToString("X4"), this.VolumeRaw.ToString("X6"), this.Impedance.ToString("X4"), this.Timestamp.ToString("X8"),
                    this.CheckSum.ToString("X2"), this.EMF().ToString("F4", culture), this.MagneticField().ToString("F0", culture),
                    this.Flow(scalingFactor).ToString("F2", culture),
                    this.Volume(scalingFactor).ToString("F4", culture),
                    this.FlipTime().ToString("F0", culture), this.TimestampDec().ToString("F4", culture),
                    (this.RefFlow * 1000).ToString("F2", culture), this.VolumeDelta(scalingFactor, previous).ToString("F4", culture),
                    this.TimeDelta().ToString("F3", culture), scalingFactor.ToString("F1", culture),
                    this.Label()
                  );
            }
        }
    }
}
