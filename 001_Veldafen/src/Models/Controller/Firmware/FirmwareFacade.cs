/*
 * Wraps the version strings of a VeldafenFirmware in FirmwareVersion objects, grouped by
 * component: facepack, WiFi, chassis and wireless linking. FirmwareVersion compares by the integer
 * that VeldafenFirmware.GetFirmwareAsInt derives from each string. Two facades are therefore equal
 * when all eight component versions map to the same integers, even if the strings differ. The
 * facade's own properties are get-only, but the grouping objects have public setters, so code
 * holding a facade can swap a single version after construction.
 */
using System;

namespace Veldafen.Models.Controller.Firmware
{
    public class FirmwareFacade
    {
        /// <summary>
        /// veldafenFirmware must not be null; each of its version strings is wrapped in a
        /// FirmwareVersion.
        /// </summary>
        public FirmwareFacade(VeldafenFirmware veldafenFirmware)
        {
            // Each FirmwareVersion keeps its string as given; nothing is parsed here, and the
            // string is only turned into an integer when a comparison runs.
            Facepack = new Facepack_
            {
                App = new FirmwareVersion(veldafenFirmware.FpApp),
                Boot = new FirmwareVersion(veldafenFirmware.FpBoot)
            };

            WiFi = new WiFi_
            {
                App = new FirmwareVersion(veldafenFirmware.WiFiApp),
                Boot = new FirmwareVersion(veldafenFirmware.WiFiBoot),
                Chip = new FirmwareVersion(veldafenFirmware.WiFiChip)
            };

            // Chassis has one version rather than an app and boot pair, so it is a plain
            // FirmwareVersion instead of a grouping object.
            Chassis = new FirmwareVersion(veldafenFirmware.Chassis);

            WirelessLinking = new WirelessLinking_
            {
                App = new FirmwareVersion(veldafenFirmware.LwlApp),
                Boot = new FirmwareVersion(veldafenFirmware.LwlBoot)
            };
        }

        // Non-standardized access to firmware levels
        public Facepack_ Facepack { get; }
        public WiFi_ WiFi { get; }
        public FirmwareVersion Chassis { get; }
        public WirelessLinking_ WirelessLinking { get; }

        // But we will support a standardized approach as a simple equality operation
        public override bool Equals(object obj)
        {
            if (obj is FirmwareFacade f)
            {
                // Uses the typed overload below, which compares all eight component versions.
                return Equals(f);
            }
            return false;
        }

        /// <summary>
        /// Compares component by component with FirmwareVersion's ==, which goes through CompareTo,
        /// so it matches mapped integers and not strings; other must not be null, because its
        /// members are read without a check.
        /// </summary>
        public bool Equals(FirmwareFacade other)
            => Facepack.App == other.Facepack.App &&
               Facepack.Boot == other.Facepack.Boot &&

               WiFi.App == other.WiFi.App &&
               WiFi.Boot == other.WiFi.Boot &&
               WiFi.Chip == other.WiFi.Chip &&

               Chassis == other.Chassis &&

               WirelessLinking.App == other.WirelessLinking.App &&
               WirelessLinking.Boot == other.WirelessLinking.Boot;

        /// <summary>
        /// Hashes the eight raw version strings together through a value tuple, taking them in the
        /// same order that Equals compares them.
        /// </summary>
        public override int GetHashCode()
            => (Facepack.App.Value, Facepack.Boot.Value,
                WiFi.App.Value, WiFi.Boot.Value, WiFi.Chip.Value,
                Chassis.Value,
                WirelessLinking.App.Value, WirelessLinking.Boot.Value).GetHashCode();

        /// <summary>
        /// The call is made on firmware1, so it must not be null; a null firmware2 reaches
        /// Equals(FirmwareFacade) and throws when other.Facepack is read.
        /// </summary>
        public static bool operator ==(FirmwareFacade firmware1, FirmwareFacade firmware2)
            => firmware1.Equals(firmware2);

        public static bool operator !=(FirmwareFacade firmware1, FirmwareFacade firmware2)
            => !firmware1.Equals(firmware2);

        // Implementation types

        public class Facepack_
        {
            public FirmwareVersion App { get; set; }
            public FirmwareVersion Boot { get; set; }
        }

        public class WiFi_
        {
            public FirmwareVersion App { get; set; }
            public FirmwareVersion Boot { get; set; }
            public FirmwareVersion Chip { get; set; }
        }

        public class WirelessLinking_
        {
            public FirmwareVersion App { get; set; }
            public FirmwareVersion Boot { get; set; }
        }
    }

    /// <summary>
    /// Ordered by the integer from VeldafenFirmware.GetFirmwareAsInt, not by string comparison.
    /// </summary>
    public class FirmwareVersion : IComparable<FirmwareVersion>
    {
        public FirmwareVersion(string value)
        {
            Value = value;
        }

        public string Value { get; }

        /// <summary>
        /// Subtracts the two mapped integers to get a negative, zero or positive result: versions
        /// mapping to 120 and 115 give 5, so this one sorts after; other must not be null.
        /// </summary>
        public int CompareTo(FirmwareVersion other) => AsInt() - other.AsInt();

        private int AsInt() => VeldafenFirmware.GetFirmwareAsInt(Value);

        /// <summary>
        /// Casts obj directly, so a non-FirmwareVersion argument throws InvalidCastException, and a
        /// null argument throws when CompareTo calls other.AsInt.
        /// </summary>
        public override bool Equals(object obj) => CompareTo((FirmwareVersion)obj) == 0;

        public override int GetHashCode() => Value.GetHashCode();

        /// <summary>
        /// Equality is by mapped integer and not by string, in line with CompareTo and Equals.
        /// </summary>
        public static bool operator ==(FirmwareVersion firmware1, FirmwareVersion firmware2) => firmware1.CompareTo(firmware2) == 0;
        public static bool operator !=(FirmwareVersion firmware1, FirmwareVersion firmware2) => firmware1.CompareTo(firmware2) != 0;

        /// <summary>
        /// Only the inclusive orderings are declared; this type does not declare strict &lt; and
        /// &gt;.
        /// </summary>
        public static bool operator >=(FirmwareVersion firmware1, FirmwareVersion firmware2) => firmware1.CompareTo(firmware2) >= 0;
        public static bool operator <=(FirmwareVersion firmware1, FirmwareVersion firmware2) => firmware1.CompareTo(firmware2) <= 0;
    }
}
