/*
 * Decodes the platform capability report into Feature objects. QueryPlatformCapability sends a
 * four-byte query through WmiWrapper. When the reply passes its checks, it returns 48 capability
 * bytes; otherwise it returns an empty array, which yields no features. GetSupportedFeatures walks
 * those bytes in triples, and BytesToFeatureConverter turns each triple into a Feature or skips
 * it. The triple's byte offset picks the FeatureType, its first byte says whether the feature
 * exists, its second is an interface bitmask, and its third packs priority and index into nibbles.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Management;
using Infrastructure.Logging;
using NucSoftwareStudioService.FeatureSupport.Models;
using NucSoftwareStudioService.WMI;

namespace NucSoftwareStudioService.FeatureSupport.Wmi
{
    public static class PlatformCapabilityWmiControl
    {
        public static List<Feature> GetSupportedFeatures(NssServiceLogger logger = null)
        {
            List<Feature> features = new List<Feature>();
            byte[] capabilities = QueryPlatformCapability(logger);
            // The array holds 0 or 48 bytes, so i+2 stays in range. 48 bytes give 16 triples at
            // offsets 0, 3, … 45.
            for (int i = 0; i < capabilities.Length; i += 3)
            {
                Feature feature = BytesToFeatureConverter(i, capabilities[i], capabilities[i + 1], capabilities[i + 2]);

                if (feature == null)
                {
                    continue;
                }

                features.Add(feature);
            }

            return features;
        }

        private static Feature BytesToFeatureConverter(int FeatureTypeIndex, byte FeatureSupported, byte Interfaces, byte DisplayPriority)
        {
            // BitArray numbers bits from the least significant, so bit 7 is the top bit: 0x80 is
            // supported, 0x7F is not.
            if (!SupportedBitsToBoolConverter(new BitArray(new byte[] { FeatureSupported })))
            {
                return null;
            }

            FeatureType type = IndexToTypeConverter(FeatureTypeIndex);
            List<FeatureInterfaceType> interfaces = BitsToInterfacesConverter(new BitArray(new byte[] { Interfaces }));
            // For example, 0x23 gives priority 2 and index 3.
            int priorityLevel = DisplayPriority >> 4;
            int index = DisplayPriority & 0x0F;

            return new Feature(type, interfaces, priorityLevel, index);
        }

        private static bool SupportedBitsToBoolConverter(BitArray SupportedBits)
        {
            if (SupportedBits.Length < 8)
            {
                return false;
            }

            return SupportedBits[7];
        }

        /// <summary>
        /// Receives the triple's byte offset, not its ordinal. Offsets without a case map to Error.
        /// </summary>
        private static FeatureType IndexToTypeConverter(int Index)
        {
            switch (Index)
            {
                case 0:
                    return FeatureType.ChassisLed;

                case 3:
                    return FeatureType.KeyboardLedSingleColor;

                case 6:
                    return FeatureType.KeyboardLedIndividualKeyControl;

                case 9:
                    return FeatureType.LightbarSingleColor;

                case 12:
                    return FeatureType.LightbarMultiColor;

                case 15:
                    return FeatureType.CpuPowerMode;

                case 18:
                    return FeatureType.dGpuPowerMode;

                case 21:
                    return FeatureType.FanPowerMode;

                case 24:
                    return FeatureType.SystemMonitor;

                case 27:
                    return FeatureType.DisplaySettings;

                case 30:
                    return FeatureType.KeyWinLock;

                case 33:
                    return FeatureType.KeyFnLock;

                case 36:
                    return FeatureType.KeyNumPad;

                case 39:
                    return FeatureType.KeyOSD;

                case 42:
                    return FeatureType.NucWakeSleepSettings;

                case 45:
                    return FeatureType.UserPresence;

                default:
                    return FeatureType.Error;
            }
        }

        private static List<FeatureInterfaceType> BitsToInterfacesConverter(BitArray bits)
        {
            List<FeatureInterfaceType> output = new List<FeatureInterfaceType>();

            // Bit i set adds enum value i. For example, 0x05 adds values 0 and 2.
            for (int i = 0; i < bits.Length; ++i)
            {
                if (bits[i])
                {
                    output.Add((FeatureInterfaceType)i);
                }
            }

            return output;
        }

        private static byte[] QueryPlatformCapability(NssServiceLogger logger = null)
        {
            // Only the first byte carries the query code; the rest are zero.
            byte[] inBuffer = { WmiWrapper.FEATURE_CAPABILITY_QUERY, 0, 0, 0 };

            byte[] result = WmiWrapper.WmiCall(WmiWrapper.PLATFORM_CAPABILITY_REPORT_NAME, inBuffer, logger);
            // Byte 0 of the reply is the status.
            if (result != null && result.Length >= WmiWrapper.PLATFORM_CAPABILITY_RESULTS_LENGTH && result[0] == WmiWrapper.NO_ERROR)
            {
                byte[] capabilities = new byte[48];
                // Capability data starts at byte 3 of the reply; bytes 1 and 2 are skipped.
                Array.Copy(result, 3, capabilities, 0, 48);

                return capabilities;
            }

            return new byte[0];
        }
    }
}
