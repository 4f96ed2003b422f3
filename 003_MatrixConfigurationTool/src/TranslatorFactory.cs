/*
 * Translators that rewrite a device point address into the form passed to MoveDeviceNode during
 * DeviceMigrator.Migrate; the converting ones return an empty string for an address they cannot
 * map, and Migrate then lists that device as not migrated instead of moving it.
 */
using System;
using Matrix.Common;

namespace Matrix.ConfigurationTool
{
    /// <summary>
    /// Passes every address through unchanged, so each device keeps its address when moved.
    /// </summary>
    internal sealed class DefaultTranslator : IDeviceAddressTranslator
    {
        public string Translate(string point)
        {
            return point;
        }
    }

    internal sealed class Afp200ToNfnTranslator : IDeviceAddressTranslator
    {
        public string Translate(string point)
        {
            // Five-character points whose second character is '1' keep the first character and the
            // last two digits, e.g. "D1012" becomes "L01D012".
            if (point.Length == 5 && point[1] == '1')
            {
                return string.Format("L01{0}0{1}", point[0], point.Substring(3, 2));
            }

            // A bell circuit keeps its two trailing digits: "BelCkt07" becomes "BC 07".
            if (point.Length == 8 && point.StartsWith("BelCkt", StringComparison.Ordinal))
            {
                return string.Format("BC {0}", point.Substring(6, 2));
            }
            else
            {
                return string.Empty;
            }
        }
    }

    internal sealed class Afp400ToNfnTranslator : IDeviceAddressTranslator
    {
        public string Translate(string point)
        {
            // Every accepted form below is five characters long, so anything else is rejected
            // early.
            if (point.Length != 5)
            {
                return string.Empty;
            }

            if (point.StartsWith("M", StringComparison.Ordinal) || point.StartsWith("D", StringComparison.Ordinal))
            {
                return string.Format("L01{0}0{1}", point[0], point.Substring(3, 2));
            }
            else if (point.StartsWith("BC-", StringComparison.Ordinal))
            {
                return string.Format("BC {0}", point.Substring(3, 2));
            }
            else if (point.StartsWith("ZONE", StringComparison.Ordinal))
            {
                // Only one digit follows "ZONE" in five characters, so "ZONE5" becomes "Zone05".
                return string.Format("Zone0{0}", point.Substring(4, 1));
            }
            else if (point.StartsWith("ZN", StringComparison.Ordinal))
            {
                return string.Format("Zone0{0}", point.Substring(2, 2));
            }
            else
            {
                return string.Empty;
            }
        }
    }

    internal sealed class Afp400SpbtoNfnTranslator : IDeviceAddressTranslator
    {
        public string Translate(string point)
        {
            // logic addresses are defined as beginning with an L followed by 6 alpha numeric characters (iLON + FNM + 0C).
            // Belcircuits are defined as beginning with the letters 'BC' followed by a space and then two numbers.
            return (point.Length == 7 && point.StartsWith("L", StringComparison.Ordinal)) || point.StartsWith("BC ", StringComparison.Ordinal) || point.StartsWith("Zone", StringComparison.Ordinal) ? point : string.Empty;
        }
    }

    internal sealed class Am2020ToNfnTranslator : IDeviceAddressTranslator
    {
        public string Translate(string point)
        {
            if (point.Length == 5)
            {
                // The third character selects the point type and the first two are carried over,
                // e.g. "01M23" becomes "L01M023"; other five-character forms fall through to
                // empty.
                if (point[2] == 'M' || point[2] == 'D')
                {
                    return string.Format("L{0}{1}0{2}", point.Substring(0, 2), point[2], point.Substring(3, 2));
                }
            }

            return string.Empty;
        }
    }
}
