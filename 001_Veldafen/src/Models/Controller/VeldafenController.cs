using System;
using Prism.Mvvm;
using SQLite;

using Veldafen.Models.Controller.Firmware;
using Veldafen.Services.Constants;

namespace Veldafen.Models.Controller
{
    [Table("veldafenControllers")]
    public class VeldafenController : BindableBase
    {
        /// <summary>
        /// Every new instance, clones included, starts with the unknown firmware set and default
        /// chassis status, because CloneFromController copies neither of them.
        /// </summary>
        public VeldafenController()
        {
            Firmware = new FirmwareFacade(VeldafenFirmware.GetUnknownFirmwareInstance());
            ChassisStatus = VeldafenChassisStatus.GetDefaultValues();
        }

        /// <summary>
        /// Cloud controllers are told apart only by SerialNumber and CustomName, which
        /// CloneFromController does not copy, so they are added here. The clone is always a plain
        /// VeldafenController, even when the source is a VeldafenCloudController.
        /// </summary>
        public VeldafenController SmartClone()
        {
            var clone = CloneFromController();

            // Tests the IpAddress copied into the clone, which gives the same answer as testing
            // the source.
            if (!clone.IsCloudController())
            {
                return clone;
            }

            clone.SerialNumber = SerialNumber;
            clone.CustomName = CustomName;

            return clone;
        }

        public bool IsCloudController()
        {
            // An exact string match against INVALID_CLOUD_IP; the address is not otherwise parsed.
            return IpAddress == INVALID_CLOUD_IP;
        }

        public VeldafenController CloneFromController()
        {
            // Copies only connection and identity fields; LocalControllerId, Sunset, Sunrise,
            // ControllerTime, SerialNumber and CustomName keep their defaults, and Firmware and
            // ChassisStatus come fresh from the constructor.
            return new VeldafenController
            {
                IsManuallyAdded = IsManuallyAdded,
                IsResponding = IsResponding,
                IpAddress = IpAddress,
                MdnsName = MdnsName,
                Name = Name,
                Port = Port,
                ConnectionType = ConnectionType,
                Rssi = Rssi,
            };
        }

        public bool IsEqualTo(VeldafenController controllerToCompare)
        {
            return
                controllerToCompare != null &&
                string.Equals(IpAddress, controllerToCompare.IpAddress,
                              StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Set by SQLite on insert; it stays 0 on instances that were never stored and on clones.
        /// </summary>
        [PrimaryKey, AutoIncrement, Column("Id")]
        public int LocalControllerId { get; set; }

        /// <summary>
        /// Sentinel address tested by IsCloudController and assigned by
        /// VeldafenCloudController.Create.
        /// </summary>
        public const string INVALID_CLOUD_IP = "255.255.255.255";
        private string _serialNumber;
        [MaxLength(10)]
        public string SerialNumber
        {
            // Reads as an empty string while unset, so callers never get null; the field itself
            // stays null until assigned.
            get => _serialNumber ?? string.Empty;
            set => SetProperty(ref _serialNumber, value);
        }

        private string _customName;
        /// <summary>
        /// Not mapped to a column, so a controller read back from the table has an empty
        /// CustomName.
        /// </summary>
        [Ignore]
        public string CustomName
        {
            get => _customName ?? string.Empty;
            set => SetProperty(ref _customName, value);
        }

        public bool IsManuallyAdded { get; set; }

        private string _ipAddress;
        /// <summary>
        /// Fifteen characters are enough for a dotted IPv4 address such as 255.255.255.255.
        /// </summary>
        [MaxLength(15)]
        public string IpAddress
        {
            get => _ipAddress;
            set => SetProperty(ref _ipAddress, value);
        }

        private string _port;
        /// <summary>
        /// Kept as a string of up to four characters, for example "80" as set for cloud
        /// controllers.
        /// </summary>
        [MaxLength(4)]
        public string Port
        {
            get => _port;
            set => SetProperty(ref _port, value);
        }

        private string _name;
        [MaxLength(20)]
        public string Name
        {
            get => _name ?? string.Empty;
            set
            {
                SetProperty(ref _name, value);
                // IsColorController is computed from Name, so bindings are told to reread it each
                // time Name is assigned, even when the value did not change.
                RaisePropertyChanged(nameof(IsColorController));
            }
        }

        private string _sunset;
        [MaxLength(20)]
        public string Sunset
        {
            get => _sunset ?? string.Empty;
            set
            {
                SetProperty(ref _sunset, value);
                RaisePropertyChanged(nameof(IsColorController));
            }
        }

        private string _sunrise;
        [MaxLength(20)]
        public string Sunrise
        {
            get => _sunrise ?? string.Empty;
            set
            {
                SetProperty(ref _sunrise, value);
                RaisePropertyChanged(nameof(IsColorController));
            }
        }

        private string _controllerTime;
        [MaxLength(20)]
        public string ControllerTime
        {
            get => _controllerTime ?? string.Empty;
            set
            {
                SetProperty(ref _controllerTime, value);
                RaisePropertyChanged(nameof(IsColorController));
            }
        }

        private string _mdnsName;
        [MaxLength(20)]
        public string MdnsName
        {
            get => _mdnsName ?? string.Empty;
            set
            {
                // IsColorController looks at MdnsName first, so a change here can flip its result.
                SetProperty(ref _mdnsName, value);
                RaisePropertyChanged(nameof(IsColorController));
            }
        }

        private string _connectionType;
        public string ConnectionType
        {
            get => _connectionType;
            set => SetProperty(ref _connectionType, value);
        }
        
        private int _rssi;
        public int Rssi
        {
            get => _rssi;
            set => SetProperty(ref _rssi, value);
        }

        private bool _isResponding;
        [Ignore]
        public bool IsResponding
        {
            get => _isResponding;
            set
            {
                // Must be read before SetProperty overwrites the field; after that, the old value
                // is gone and ConnectionStatus would never be refreshed.
                bool stateChange = value != _isResponding;

                SetProperty(ref _isResponding, value);
                if (stateChange)
                {
                    RaisePropertyChanged(nameof(ConnectionStatus));
                }
            }
        }

        [Ignore]
        public bool IsColorController
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(MdnsName))
                {
                    // MdnsName wins: when it is not blank, Name is never checked. For example,
                    // MdnsName "unit-1" with Name "lxtwo-x" gives false. Contains is an ordinal,
                    // case-sensitive match.
                    return MdnsName.Contains("lxzdc") || MdnsName.Contains("lxtwo");
                }
                else if (!string.IsNullOrWhiteSpace(Name))
                {
                    return Name.Contains("lxzdc") || Name.Contains("lxtwo");
                }
                return false;
            }
        }

        public ControllerType VeldafenControllerType
        {
            get
            {
                // Checks lxtwo before lxzdc across both names, so Name "lxzdc-1" with MdnsName
                // "lxtwo-2" gives Lxtwo; both getters return empty rather than null, so Contains
                // cannot throw here.
                if (Name.Contains("lxtwo") || MdnsName.Contains("lxtwo"))
                {
                    return ControllerType.Lxtwo;
                }
                else if (Name.Contains("lxzdc") || MdnsName.Contains("lxzdc"))
                {
                    return ControllerType.Lxzdc;
                }

                return ControllerType.Veldafen;
            }
        }

        [Ignore]
        public string ConnectionStatus =>
            IsResponding ?
                AppStrings.CONTROLLER_CONNECTED_STATUS :
                AppStrings.CONTROLLER_NOTCONNECTED_STATUS;

        [Ignore]
        public FirmwareFacade Firmware { get; set; }

        [Ignore]
        public VeldafenChassisStatus ChassisStatus { get; set; }

        public override string ToString()
        {
            return
                string.Format("[VeldafenController: Id={0}, IpAddress={1}, IsColor={2}, Name={3}, MdnsName={4}, ControllerIsResponding={5}, ConnectionStatus={6}, Port={7}, IsManuallyAdded={8}",
                              LocalControllerId, IpAddress, IsColorController, Name, MdnsName,
                              IsResponding, ConnectionStatus, Port, IsManuallyAdded);
        }
    }

    /// <summary>
    /// Declares no members of its own besides the static Create factory.
    /// </summary>
    public class VeldafenCloudController : VeldafenController
    {
        /// <summary>
        /// Name becomes "lxtwo-aws-" plus the serial, for example "lxtwo-aws-12345", which makes
        /// the controller Lxtwo and a color controller. The ten-character prefix plus a serial of
        /// up to ten fits Name's twenty-character limit. The result is typed as VeldafenController.
        /// </summary>
        public static VeldafenController Create(string serialNumber, string customName)
        {
            // IsResponding is set to true with no network check, so a new cloud controller shows
            // as connected straight away.
            return new VeldafenCloudController
            {
                Name = "lxtwo-aws-" + serialNumber,
                CustomName = customName,
                SerialNumber = serialNumber,
                IsResponding = true,
                IpAddress = INVALID_CLOUD_IP,
                Port = "80",
            };
        }
    }
}
