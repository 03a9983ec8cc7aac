// Stand-in for the vendor cloud: the settings it starts with (address, certificate, the controllers
// it reaches), read from the command line or set by a test.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace Stubs.Cloud
{
    /// <summary>
    /// Command line: --address 127.0.0.1 --port 443 --cert /etc/veldafen-cloud/cloud.crt
    /// --key /etc/veldafen-cloud/cloud.key --controller 1000000101=http://127.0.0.101 (repeatable)
    /// --beta amy@example.com (repeatable).
    /// </summary>
    public class CloudSettings
    {
        public IPAddress Address { get; set; } = IPAddress.Loopback;
        public int Port { get; set; } = 443;

        /// <summary>The PEM certificate (covering every host name, see setup.sh) and its key.</summary>
        public string CertificateFile { get; set; } = "/etc/veldafen-cloud/cloud.crt";
        public string KeyFile { get; set; } = "/etc/veldafen-cloud/cloud.key";

        /// <summary>Controllers in other processes: serial number → the controller's HTTP address.</summary>
        public Dictionary<string, string> ControllerUrls { get; } = new Dictionary<string, string>();

        /// <summary>The e-mails of the users in the beta: their Beta feature flag is on.</summary>
        public List<string> BetaUsers { get; } = new List<string>();

        /// <summary>Where each call and state change is printed, one line each.</summary>
        public TextWriter Log { get; set; } = Console.Out;

        public static CloudSettings Parse(string[] args)
        {
            var settings = new CloudSettings();
            for (var i = 0; i + 1 < args.Length; i += 2)
            {
                var value = args[i + 1];
                switch (args[i])
                {
                    case "--address": settings.Address = IPAddress.Parse(value); break;
                    case "--port": settings.Port = int.Parse(value); break;
                    case "--cert": settings.CertificateFile = value; break;
                    case "--key": settings.KeyFile = value; break;
                    case "--controller":
                        var parts = value.Split('=', 2);
                        if (parts.Length != 2 || !Uri.IsWellFormedUriString(parts[1], UriKind.Absolute))
                        {
                            throw new ArgumentException("bad --controller entry (SERIAL=http://address): " + value);
                        }
                        settings.ControllerUrls[parts[0]] = parts[1].TrimEnd('/');
                        break;
                    case "--beta": settings.BetaUsers.Add(value); break;
                    default: throw new ArgumentException("unknown setting: " + args[i]);
                }
            }
            return settings;
        }
    }
}
