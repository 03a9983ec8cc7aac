/*
 * Holds the versions of eight firmware components. Each is stored as given and read back in two
 * derived forms: with every dot removed, and that digit string parsed to an int by
 * GetFirmwareAsInt. Setting a plain property writes its WithDots backing property, which has no
 * public setter. The two Lwl components read as AppStrings.UNKNOWN_VALUE when unset, while the
 * other six stay null. IsEqualTo compares the dotted forms, and ToString prints the stripped ones.
 */
using System;
using Veldafen.Services.Constants;

namespace Veldafen.Models
{
    public class VeldafenFirmware
    {
        /// <summary>
        /// Builds an instance whose eight components all hold AppStrings.UNKNOWN_VALUE.
        /// </summary>
        public static VeldafenFirmware GetUnknownFirmwareInstance()
        {
            return new VeldafenFirmware
            {
                Chassis = AppStrings.UNKNOWN_VALUE,
                FpApp = AppStrings.UNKNOWN_VALUE,
                FpBoot = AppStrings.UNKNOWN_VALUE,
                WiFiApp = AppStrings.UNKNOWN_VALUE,
                WiFiBoot = AppStrings.UNKNOWN_VALUE,
                WiFiChip = AppStrings.UNKNOWN_VALUE,
                LwlBoot = AppStrings.UNKNOWN_VALUE,
                LwlApp = AppStrings.UNKNOWN_VALUE
            };
        }

        public int Status { get; set; }

        /// <summary>
        /// Assigning "1.2.3" stores it in FpBootWithDots, so FpBoot then reads "123" and FpBootInt
        /// reads 123. When unset, the getter yields null and the Int form yields -1. Each component
        /// below repeats this pattern.
        /// </summary>
        public string FpBoot
        {
            get { return FpBootWithDots?.Replace(".", string.Empty); }
            set { FpBootWithDots = value; }
        }

        public string FpBootWithDots { get; private set; }

        public int FpBootInt
        {
            get { return GetFirmwareAsInt(FpBoot); }
        }

        public string FpApp
        {
            get { return FpAppWithDots?.Replace(".", string.Empty); }
            set { FpAppWithDots = value; }
        }

        public string FpAppWithDots { get; private set; }

        public int FpAppInt
        {
            get { return GetFirmwareAsInt(FpApp); }
        }

        public string WiFiBoot
        {
            get { return WiFiBootWithDots?.Replace(".", string.Empty); }
            set { WiFiBootWithDots = value; }
        }

        public string WiFiBootWithDots { get; private set; }

        public int WiFiBootInt
        {
            get { return GetFirmwareAsInt(WiFiBoot); }
        }

        public string WiFiApp
        {
            get { return WiFiAppWithDots?.Replace(".", string.Empty); }
            set { WiFiAppWithDots = value; }
        }

        public string WiFiAppWithDots { get; private set; }

        public int WiFiAppInt
        {
            get { return GetFirmwareAsInt(WiFiApp); }
        }

        public string WiFiChip
        {
            get { return WiFiChipWithDots?.Replace(".", string.Empty); }
            set { WiFiChipWithDots = value; }
        }

        public string WiFiChipWithDots { get; private set; }

        public int WiFiChipInt
        {
            get { return GetFirmwareAsInt(WiFiChip); }
        }

        public string Chassis
        {
            get { return ChassisWithDots?.Replace(".", string.Empty); }
            set { ChassisWithDots = value; }
        }

        public string ChassisWithDots { get; private set; }

        public int ChassisInt
        {
            get { return GetFirmwareAsInt(Chassis); }
        }

        string _lwlBootWithDots;

        public string LwlBoot
        {
            get { return LwlBootWithDots?.Replace(".", string.Empty); }
            set { LwlBootWithDots = value; }
        }

        /// <summary>
        /// Never returns null: an unset or null value reads as AppStrings.UNKNOWN_VALUE, so LwlBoot
        /// and LwlBootInt work from that constant instead of null; LwlAppWithDots does the same.
        /// </summary>
        public string LwlBootWithDots
        {
            get { return _lwlBootWithDots ?? AppStrings.UNKNOWN_VALUE; }
            private set { _lwlBootWithDots = value; }
        }

        public int LwlBootInt
        {
            get { return GetFirmwareAsInt(LwlBoot); }
        }

        string _lwlAppWithDots;

        public string LwlApp
        {
            get { return LwlAppWithDots?.Replace(".", string.Empty); }
            set { LwlAppWithDots = value; }
        }

        public string LwlAppWithDots
        {
            get { return _lwlAppWithDots ?? AppStrings.UNKNOWN_VALUE; }
            private set { _lwlAppWithDots = value; }
        }

        public int LwlAppInt
        {
            get { return GetFirmwareAsInt(LwlApp); }
        }

        #region Class Methods

        /// <summary>
        /// Returns -1 for null, empty or whitespace text and for anything int.TryParse rejects,
        /// such as "12a" or "99999999999" (past the int range); "0042" gives 42.
        /// </summary>
        public static int GetFirmwareAsInt(string firmwareType)
        {
            int convertedFirmware = -1;

            if (string.IsNullOrWhiteSpace(firmwareType))
            {
                return convertedFirmware;
            }

            // TryParse leaves 0 in the out variable on failure, so -1 is restored; otherwise bad
            // input would read as version 0.
            if (!int.TryParse(firmwareType, out convertedFirmware))
            {
                convertedFirmware = -1;
            }

            return convertedFirmware;
        }

        /// <summary>
        /// Compares the dotted strings ordinally, so "1.2" and "12" differ even though their
        /// stripped forms match. The Lwl pair are read through their getters, so an unset value
        /// equals UNKNOWN_VALUE. The argument must not be null.
        /// </summary>
        public bool IsEqualTo(VeldafenFirmware firmwareToCompare)
        {
            return string.Equals(this.FpBootWithDots, firmwareToCompare.FpBootWithDots) &&
                string.Equals(this.FpAppWithDots, firmwareToCompare.FpAppWithDots) &&
                string.Equals(this.WiFiBootWithDots, firmwareToCompare.WiFiBootWithDots) &&
                string.Equals(this.WiFiAppWithDots, firmwareToCompare.WiFiAppWithDots) &&
                string.Equals(this.WiFiChipWithDots, firmwareToCompare.WiFiChipWithDots) &&
                string.Equals(this.ChassisWithDots, firmwareToCompare.ChassisWithDots) &&
                string.Equals(this.LwlBootWithDots, firmwareToCompare.LwlBootWithDots) &&
                string.Equals(this.LwlAppWithDots, firmwareToCompare.LwlAppWithDots);
        }
        #endregion

        /// <summary>
        /// Prints the dot-stripped forms, so the output does not show where the dots were.
        /// </summary>
        public override string ToString()
        {
            return $"{nameof(this.FpBoot)} = {this.FpBoot}" +
                $", {nameof(this.FpApp)} = {this.FpApp}" +
                $", {nameof(this.WiFiBoot)} = {this.WiFiBoot}" +
                $", {nameof(this.WiFiApp)} = {this.WiFiApp}" +
                $", {nameof(this.WiFiChip)} = {this.WiFiChip}" +
                $", {nameof(this.Chassis)} = {this.Chassis}" +
                $", {nameof(this.LwlBoot)} = {this.LwlBoot}" +
                $", {nameof(this.LwlApp)} = {this.LwlApp}";
        }
    }
}
