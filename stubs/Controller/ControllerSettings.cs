// Stand-in for a lighting controller: the settings one controller starts with (address, name,
// serial, type, firmware versions), read from the command line or set by a test.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace Stubs.Controller
{
    /// <summary>
    /// Settings of one controller. Command line: --address 127.0.0.2 --port 80 --name lxtwo-backyard
    /// --serial 123456 --type lxtwo --rssi 80 --firmware FpApp=10.04,WiFiChip=1.2.30 --update-delay 1500
    /// --restricted.
    /// </summary>
    public class ControllerSettings
    {
        /// <summary>The firmware parts GetFwVersions reports, in reply order.</summary>
        public static readonly string[] FirmwareParts = { "FpBoot", "FpApp", "WiFiBoot", "WiFiApp", "WiFiChip", "Chassis", "LwlBoot", "LwlApp" };

        public IPAddress Address { get; set; } = IPAddress.Parse("127.0.0.2");
        public int Port { get; set; } = 80;

        /// <summary>The name the controller answers to ControllerName and announces over mDNS; the app
        /// takes the type from it ("lxtwo", "lxzdc", else "veldafen").</summary>
        public string Name { get; set; } = "lxtwo-backyard";
        public string Serial { get; set; } = "123456";

        private string _type;

        /// <summary>"lxtwo", "lxzdc" or "veldafen": sets the slots (40 themes of 250 groups, or 26 of 50).
        /// Unset, it is the type the app reads from the name.</summary>
        public string Type
        {
            get => _type ?? (Name.Contains("lxtwo") ? "lxtwo" : Name.Contains("lxzdc") ? "lxzdc" : "veldafen");
            set => _type = value;
        }

        public int Rssi { get; set; } = 80;
        public string ConnectionType { get; set; } = "WiFi";

        /// <summary>Time from StartFwUpdate until GetFwVersions reports the new versions.</summary>
        public int UpdateDelayMilliseconds { get; set; } = 1500;

        /// <summary>Answer mDNS queries on loopback.</summary>
        public bool Mdns { get; set; } = true;

        /// <summary>The theme list reports that the controller does not allow theme changes.</summary>
        public bool Restricted { get; set; }

        /// <summary>Where each command and state change is printed, one line each.</summary>
        public TextWriter Log { get; set; } = Console.Out;

        public Dictionary<string, string> Firmware { get; } = new Dictionary<string, string>
        {
            { "FpBoot", "01.02" }, { "FpApp", "10.03" }, { "WiFiBoot", "01.05" }, { "WiFiApp", "02.10" },
            { "WiFiChip", "1.2.29" }, { "Chassis", "01.07" }, { "LwlBoot", "01.00" }, { "LwlApp", "01.03" }
        };

        public static ControllerSettings Parse(string[] args)
        {
            // --restricted is the one setting without a value.
            var settings = new ControllerSettings { Restricted = Array.IndexOf(args, "--restricted") >= 0 };
            args = Array.FindAll(args, a => a != "--restricted");
            for (var i = 0; i + 1 < args.Length; i += 2)
            {
                var value = args[i + 1];
                switch (args[i])
                {
                    case "--address": settings.Address = IPAddress.Parse(value); break;
                    case "--port": settings.Port = int.Parse(value); break;
                    case "--name": settings.Name = value; break;
                    case "--serial": settings.Serial = value; break;
                    case "--type": settings.Type = value.ToLowerInvariant(); break;
                    case "--rssi": settings.Rssi = int.Parse(value); break;
                    case "--update-delay": settings.UpdateDelayMilliseconds = int.Parse(value); break;
                    case "--mdns": settings.Mdns = value != "off"; break;
                    case "--firmware":
                        foreach (var pair in value.Split(',', StringSplitOptions.RemoveEmptyEntries))
                        {
                            var parts = pair.Split('=');
                            if (parts.Length != 2 || Array.IndexOf(FirmwareParts, parts[0]) < 0)
                            {
                                throw new ArgumentException("bad --firmware entry: " + pair);
                            }
                            settings.Firmware[parts[0]] = parts[1];
                        }
                        break;
                    default: throw new ArgumentException("unknown setting: " + args[i]);
                }
            }
            return settings;
        }
    }
}
