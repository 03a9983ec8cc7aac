// Stand-in for a lighting controller: keeps groups, colours, themes, schedules, firmware versions
// and assigned lights in memory and answers the app's commands from them (the command set read
// from the app's ControllerCommunication services). Answer() serves the
// HTTP listener and the cloud stand-in's relay alike; Start() also answers mDNS on loopback.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs.Controller
{
    /// <summary>
    /// One controller. Start() listens on http://{Address}:{Port}/ and answers mDNS; Answer() takes
    /// a command name and its request JSON and returns the reply JSON. All state is guarded by one lock,
    /// and the state getters return copies of the lists.
    /// </summary>
    public class ControllerStandIn : IDisposable
    {
        private const int GroupSlots = 250;
        private static readonly HttpClient FirmwareClient = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        private static readonly string[,] FirmwarePrefixes =
        {
            { "l2bl", "FpBoot" }, { "l2fp", "FpApp" }, { "l2wb", "WiFiBoot" }, { "l2wa", "WiFiApp" }, { "l2ch", "Chassis" }
        };

        private readonly object _lock = new object();
        private readonly List<GroupState> _groups = new List<GroupState>();
        private readonly List<ColorState> _colors = new List<ColorState>();
        private readonly List<ThemeState> _themes = new List<ThemeState>();
        private readonly SortedDictionary<int, JObject> _schedules = new SortedDictionary<int, JObject>();
        private readonly Dictionary<string, string> _firmware;
        private readonly Dictionary<long, int> _assignedLights = new Dictionary<long, int>();
        private readonly List<ReceivedCommand> _commands = new List<ReceivedCommand>();
        private HttpServer _http;
        private MdnsResponder _mdns;

        public ControllerStandIn(ControllerSettings settings)
        {
            Settings = settings;
            _firmware = new Dictionary<string, string>(settings.Firmware);
            AddGroup(1, "Front Path", 0);
            AddGroup(2, "Patio", 1);
            AddGroup(3, "Trees", 0);
            AddGroup(4, "Pool", 2);
            _colors.Add(new ColorState { Id = 1, Hue = 30, Sat = 40 });
            _colors.Add(new ColorState { Id = 2, Hue = 200, Sat = 90 });
            _colors.Add(new ColorState { Id = 3, Hue = 120, Sat = 80 });
            _themes.Add(new ThemeState { Index = 0, Name = "Evening", Groups = { Tg(1, 80, 0), Tg(2, 60, 1), Tg(3, 100, 0) } });
            _themes.Add(new ThemeState { Index = 1, Name = "Party", Groups = { Tg(2, 100, 3), Tg(4, 100, 2) } });
        }

        public ControllerSettings Settings { get; }
        public string Name => Settings.Name;
        public string Serial => Settings.Serial;
        public bool Flashing { get; private set; }

        /// <summary>The group and colour of the running colour test, or null.</summary>
        public (int Group, int Color)? TestGroup { get; private set; }
        public string LastAuthCode { get; private set; }

        public List<GroupState> Groups { get { lock (_lock) { return _groups.ToList(); } } }
        public List<ColorState> Colors { get { lock (_lock) { return _colors.ToList(); } } }
        public List<ThemeState> Themes { get { lock (_lock) { return _themes.ToList(); } } }
        public List<JObject> Schedules { get { lock (_lock) { return _schedules.Values.Select(s => (JObject)s.DeepClone()).ToList(); } } }
        public Dictionary<string, string> Firmware { get { lock (_lock) { return new Dictionary<string, string>(_firmware); } } }

        /// <summary>Fixture serial number to group number, as AssignLight set them.</summary>
        public Dictionary<long, int> AssignedLights { get { lock (_lock) { return new Dictionary<long, int>(_assignedLights); } } }
        public List<ReceivedCommand> Commands { get { lock (_lock) { return _commands.ToList(); } } }

        private bool IsLxtwo => Settings.Type == "lxtwo";
        private int ThemeSlots => IsLxtwo ? 40 : 26;
        private int GroupsPerTheme => IsLxtwo ? 250 : 50;

        public void Start()
        {
            _http = new HttpServer(Settings.Address, Settings.Port, Answer, Print);
            if (Settings.Mdns)
            {
                _mdns = new MdnsResponder(Settings.Address, Settings.Name, Print);
            }
            Print($"listening on http://{Settings.Address}:{Settings.Port}/ (serial {Serial}, type {Settings.Type})");
        }

        public void Stop()
        {
            _http?.Dispose();
            _mdns?.Dispose();
            _http = null;
            _mdns = null;
        }

        public void Dispose() => Stop();

        /// <summary>Makes a new 4-digit code (the app's verification field takes four digits) and shows it (prints it), as the cloud asks when a controller is added.</summary>
        public string NewAuthCode()
        {
            lock (_lock)
            {
                LastAuthCode = Random.Shared.Next(0, 10000).ToString("D4");
                Print("auth code shown: " + LastAuthCode);
                return LastAuthCode;
            }
        }

        /// <summary>
        /// Answers one command: Status 0 with the reply fields on success, Status 1 for a malformed
        /// request, an unknown command or an unknown group, colour or theme.
        /// </summary>
        public string Answer(string command, string request)
        {
            lock (_lock)
            {
                _commands.Add(new ReceivedCommand(command, request ?? string.Empty));
                Print($"<- {command} {request}");
                JObject reply;
                try
                {
                    var body = string.IsNullOrWhiteSpace(request) ? new JObject() : JObject.Parse(request);
                    reply = Handle(command, body);
                }
                catch (Exception e) when (e is JsonException || e is FormatException || e is InvalidCastException || e is OverflowException)
                {
                    reply = Fail("malformed request: " + e.Message);
                }
                return reply.ToString(Formatting.None);
            }
        }

        private JObject Handle(string command, JObject q)
        {
            GroupState group;
            ThemeState theme;
            switch (command)
            {
                case "ControllerName":
                    return Ok("Controller", Name, "ConnType", Settings.ConnectionType, "RSSI", Settings.Rssi);
                case "NewAuthCode":
                    // Asked by the cloud (relayed) when a user adds this controller to a site.
                    return Ok("AuthCode", NewAuthCode());
                case "GetTimeDate":
                    var now = DateTime.Now;
                    // Sunrise and sunset follow the season roughly (about 5:30-7:30 and 16:45-19:15).
                    var season = Math.Cos(2 * Math.PI * (now.DayOfYear + 10) / 365.25);
                    return Ok("Time", Iso(now), "Sunrise", Iso(now.Date.AddMinutes(390 + 60 * season)),
                        "Sunset", Iso(now.Date.AddMinutes(1080 - 75 * season)));

                case "GroupListGet":
                    return Ok("GroupList", new JArray(_groups.Select(g => GroupJson(g, g.Intensity, g.Color))));
                case "GroupListAdd":
                    var number = Int(q, "GroupNumber");
                    var (name, groupColor) = (Str(q, "Name"), OptionalInt(q, "Color"));
                    if (number < 1 || number > GroupSlots) return Fail("no group slot " + number);
                    group = GroupByNumber(number) ?? AddGroup(number, null, 0);
                    (group.Name, group.Color) = (name, groupColor);
                    return Changed(group + " added");
                case "GroupListEdit":
                    (name, groupColor) = (Str(q, "Name"), OptionalInt(q, "Color"));
                    if ((group = GroupByNumber(Int(q, "GroupNumber"))) == null) return Fail("unknown group");
                    (group.Name, group.Color) = (name, groupColor);
                    return Changed(group + " edited");
                case "GroupListRename":
                    if ((group = _groups.FirstOrDefault(g => g.Name == Str(q, "OldName"))) == null) return Fail("unknown group");
                    group.Name = Str(q, "NewName");
                    return Changed(group + " renamed");
                case "GroupListDelete":
                    if ((group = _groups.FirstOrDefault(g => g.Name == Str(q, "Name"))) == null) return Fail("unknown group");
                    _groups.Remove(group);
                    _themes.ForEach(t => t.Groups.RemoveAll(tg => tg.GroupNumber == group.Number));
                    return Changed(group + " deleted");
                case "GroupListReorder":
                    Reorder(_groups, Ints(q, "GroupNumbers"), g => g.Number);
                    return Changed("group order " + string.Join(",", _groups.Select(g => g.Number)));
                case "IlluminateGroup":
                    if ((group = GroupByNumber(Int(q, "GroupNumber"))) == null) return Fail("unknown group");
                    group.Intensity = Percent(q, "Intensity");
                    return Changed(group.ToString());

                case "ColorListGet":
                    return Ok("ColorList", new JArray(_colors.Select(ColorJson)));
                case "ColorListSet":
                    var (id, hue, sat) = (Int(q, "C"), Int(q, "Hue"), Percent(q, "Sat"));
                    if (id < 1 || hue < 0 || hue > 360) return Fail("bad colour");
                    var color = _colors.FirstOrDefault(c => c.Id == id);
                    if (color == null)
                    {
                        _colors.Add(color = new ColorState { Id = id });
                        _colors.Sort((a, b) => a.Id.CompareTo(b.Id));
                    }
                    (color.Hue, color.Sat) = (hue, sat);
                    return Changed(color + " set");
                case "ColorListDelete":
                    if ((color = _colors.FirstOrDefault(c => c.Id == Int(q, "C"))) == null) return Fail("unknown colour");
                    _colors.Remove(color);
                    return Changed(color + " deleted");
                case "TestGroupSet":
                    if ((group = GroupByNumber(Int(q, "GroupNumber"))) == null) return Fail("unknown group");
                    TestGroup = (group.Number, Int(q, "ColorNumber"));
                    return Changed($"testing group {group.Number} with colour {TestGroup.Value.Color}");
                case "TestGroupClear":
                    TestGroup = null;
                    return Changed("colour test cleared");

                case "ThemeListGet":
                    var list = Ok("ThemeList", new JArray(_themes.Select(t => new JObject { ["Name"] = t.Name, ["ThemeIndex"] = t.Index, ["OnOff"] = t.On })));
                    list["Restricted"] = Settings.Restricted;
                    return list;
                case "ThemeListAdd":
                    var (index, themeName) = (Int(q, "ThemeIndex"), Str(q, "Name"));
                    if (index < 0 || index >= ThemeSlots) return Fail("no theme slot " + index);
                    theme = ThemeByIndex(index);
                    if (theme == null)
                    {
                        _themes.Add(theme = new ThemeState { Index = index });
                    }
                    theme.Name = themeName;
                    return Changed(theme + " added");
                case "ThemeListEdit":
                    if ((theme = ThemeByIndex(Int(q, "ThemeIndex"))) == null) return Fail("unknown theme");
                    theme.Name = Str(q, "Name");
                    return Changed(theme + " edited");
                case "ThemeListRename":
                    if ((theme = _themes.FirstOrDefault(t => t.Name == Str(q, "OldName"))) == null) return Fail("unknown theme");
                    theme.Name = Str(q, "NewName");
                    return Changed(theme + " renamed");
                case "ThemeListDelete":
                    if ((theme = _themes.FirstOrDefault(t => t.Name == Str(q, "Name"))) == null) return Fail("unknown theme");
                    _themes.Remove(theme);
                    return Changed(theme + " deleted");
                case "ThemeListClear":
                    _themes.Clear();
                    return Changed("all themes deleted");
                case "ThemeClear":
                    if ((theme = ThemeByIndex(Int(q, "ThemeIndex"))) == null) return Fail("unknown theme");
                    theme.Groups.Clear();
                    theme.On = false;
                    return Changed(theme + " cleared");
                case "ThemeListReorder":
                    Reorder(_themes, Ints(q, "ThemeIndexes"), t => t.Index);
                    return Changed("theme order " + string.Join(",", _themes.Select(t => t.Index)));
                case "IlluminateTheme":
                    if ((theme = ThemeByIndex(Int(q, "ThemeIndex"))) == null) return Fail("unknown theme");
                    theme.On = Int(q, "OnOff") != 0;
                    foreach (var tg in theme.Groups)
                    {
                        var lit = GroupByNumber(tg.GroupNumber);
                        if (lit != null) lit.Intensity = theme.On ? tg.Intensity : 0;
                    }
                    return Changed(theme.ToString());
                case "ThemeGet":
                    // A theme slot with no theme in it holds no groups.
                    index = Int(q, "ThemeIndex");
                    if (index < 0 || index >= ThemeSlots) return Fail("no theme slot " + index);
                    theme = ThemeByIndex(index) ?? new ThemeState { Index = index };
                    return Ok("GroupList", new JArray(theme.Groups.Select(tg => GroupJson(GroupByNumber(tg.GroupNumber), tg.Intensity, tg.Color))));
                case "ThemeSet":
                    if ((theme = ThemeByIndex(Int(q, "ThemeIndex"))) == null) return Fail("unknown theme");
                    var groups = ((JArray)q["Groups"] ?? throw new FormatException("no Groups")).Cast<JObject>()
                        .Select(g => Tg(Int(g, "GroupNumber"), Percent(g, "Intensity"), OptionalInt(g, "Color"))).ToList();
                    if (groups.Count > GroupsPerTheme || groups.Any(tg => GroupByNumber(tg.GroupNumber) == null)) return Fail("unknown group or too many groups");
                    theme.Groups = groups;
                    return Changed(theme + " set");

                case "ExtinguishAll":
                    _groups.ForEach(g => g.Intensity = 0);
                    _themes.ForEach(t => t.On = false);
                    return Changed("all lights off");
                case "IlluminateAll":
                    _groups.ForEach(g => g.Intensity = 100);
                    return Changed("all lights on");
                case "FlashLights":
                    Flashing = Int(q, "OnOff") != 0;
                    return Changed(Flashing ? "lights flashing" : "lights steady");
                case "AssignLight":
                    var serial = q["SerialNumber"]?.Value<long>() ?? throw new FormatException("no SerialNumber");
                    if ((group = GroupByNumber(Int(q, "GroupNumber"))) == null) return Fail("unknown group");
                    _assignedLights[serial] = group.Number;
                    return Changed($"light {serial} assigned to group {group.Number}");

                case "GetScheduleList":
                    return Ok("ScheduleList", new JArray(_schedules.Values));
                case "GetSchedule":
                    var program = Int(q, "Program");
                    var schedule = _schedules.TryGetValue(program, out var stored) ? (JObject)stored.DeepClone() : EmptySchedule(program);
                    schedule.AddFirst(new JProperty("Status", 0));
                    return schedule;
                case "SetSchedule":
                    program = Int(q, "Program");
                    var entries = q["Schedule"] as JArray ?? throw new FormatException("no Schedule");
                    if (program < 0 || !(q["Days"] is JArray)) return Fail("bad schedule");
                    q["Entries"] = entries.Count;
                    _schedules[program] = q;
                    return Changed($"schedule {program} set with {entries.Count} events");
                case "ClearSchedule":
                    program = Int(q, "Program");
                    _schedules.Remove(program);
                    return Changed($"schedule {program} cleared");

                case "GetFwVersions":
                    var versions = Ok();
                    foreach (var part in ControllerSettings.FirmwareParts) versions[part] = _firmware[part];
                    return versions;
                case "GetChassisStatus":
                    // Each lit group draws 0.4 A at full intensity for each light assigned to it (at least one).
                    var current = Math.Round(_groups.Sum(g => 0.4 * g.Intensity / 100 * Math.Max(1, _assignedLights.Values.Count(n => n == g.Number))), 2);
                    var chassis = new JObject { ["Overloaded"] = current > 8.0, ["Current"] = current, ["MaxCurrent"] = 8.0 };
                    return Ok("ListSize", 1, "ChassisList", new JArray(chassis));
                case "StartFwUpdate":
                    var files = ((JArray)q["Files"] ?? throw new FormatException("no Files")).Select(f => Str((JObject)f, "URL")).ToList();
                    if (files.Count == 0) return Fail("no files");
                    Print($"firmware update of type {q["Type"]} started with {files.Count} files");
                    _ = UpdateFirmwareAsync(files);
                    return Ok();

                case "GetAllChecksums":
                    return Ok("GroupList", Crc(new JArray(_groups.Select(g => GroupJson(g, 0, g.Color)))),
                        "ColorList", Crc(new JArray(_colors.Where(c => c.Id <= 250).Select(ColorJson))),
                        "ColorWheelList", Crc(new JArray(_colors.Where(c => c.Id > 250).Select(ColorJson))),
                        "Themes", Crc(new JArray(_themes.Select(ThemeJson))),
                        "Schedules", Crc(new JArray(_schedules.Values)));
                case "GetThemeChecksums":
                    // One checksum per theme slot; 0 marks an empty slot.
                    return Ok("Checksums", new JArray(Enumerable.Range(0, ThemeSlots).Select(i => ThemeByIndex(i) is ThemeState t ? Crc(ThemeJson(t)) : 0)));
                case "GetScheduleChecksums":
                    return Ok("Checksums", new JArray(_schedules.Values.Select(Crc)));
                default:
                    return Fail("unknown command " + command);
            }
        }

        /// <summary>
        /// Takes each file (fetched over HTTP, or a bare file name in cloud mode), derives the versions it
        /// carries from its name as the app does, and reports them after the update delay. A file that
        /// cannot be fetched leaves its part's version as it was.
        /// </summary>
        private async Task UpdateFirmwareAsync(List<string> urls)
        {
            var names = new List<string>();
            foreach (var url in urls)
            {
                if (!Uri.TryCreate(url, UriKind.Absolute, out var uri) || (uri.Scheme != "http" && uri.Scheme != "https"))
                {
                    names.Add(url);
                    continue;
                }
                try
                {
                    // Only the length of the fetched bytes is used: nothing is stored or
                    // installed, and the new versions come from the file name alone.
                    var bytes = await FirmwareClient.GetByteArrayAsync(uri);
                    names.Add(WebUtility.UrlDecode(uri.Segments.Last()));
                    Print($"fetched {url} ({bytes.Length} bytes)");
                }
                catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException)
                {
                    Print($"could not fetch {url}: {e.Message}");
                }
            }
            await Task.Delay(Settings.UpdateDelayMilliseconds);
            lock (_lock)
            {
                foreach (var version in names.SelectMany(VersionsFromFileName))
                {
                    Print($"firmware {version.Key} {_firmware[version.Key]} -> {version.Value}");
                    _firmware[version.Key] = version.Value;
                }
            }
        }

        /// <summary>
        /// The versions a firmware file carries, by the rule of the app's VeldafenFirmwareUpdateService:
        /// characters 4-7 of an l2bl/l2fp/l2wb/l2wa/l2ch name (l2fp1004.hex gives FpApp 10.04), and for a
        /// .bin the numeric "_" parts before the first dot (abc_1_2_30.bin gives WiFiChip 1.2.30).
        /// </summary>
        public static Dictionary<string, string> VersionsFromFileName(string fileName)
        {
            var versions = new Dictionary<string, string>();
            var name = fileName.ToLowerInvariant();
            for (var i = 0; i < FirmwarePrefixes.GetLength(0); i++)
            {
                if (name.StartsWith(FirmwarePrefixes[i, 0]) && name.Length >= 8)
                {
                    versions[FirmwarePrefixes[i, 1]] = name.Substring(4, 4).Insert(2, ".");
                }
            }
            if (name.EndsWith(".bin"))
            {
                var numbers = name.Remove(name.IndexOf('.')).Split('_').Where(p => int.TryParse(p, out _)).Select(p => int.Parse(p).ToString());
                var chip = string.Join(".", numbers);
                if (chip.Length > 0)
                {
                    versions["WiFiChip"] = chip;
                }
            }
            return versions;
        }

        private GroupState AddGroup(int number, string name, int color)
        {
            var group = new GroupState { Number = number, Name = name, Color = color };
            _groups.Add(group);
            return group;
        }

        private static ThemeGroup Tg(int group, int intensity, int color) => new ThemeGroup { GroupNumber = group, Intensity = intensity, Color = color };
        private GroupState GroupByNumber(int number) => _groups.FirstOrDefault(g => g.Number == number);
        private ThemeState ThemeByIndex(int index) => _themes.FirstOrDefault(t => t.Index == index);

        private static JObject GroupJson(GroupState g, int intensity, int color) =>
            new JObject { ["Name"] = g?.Name ?? string.Empty, ["GroupNumber"] = g?.Number ?? 0, ["Intensity"] = intensity, ["Colr"] = color };

        private static JObject ColorJson(ColorState c) => new JObject { ["C"] = c.Id, ["Hue"] = c.Hue, ["Sat"] = c.Sat };

        /// <summary>A theme's settings without its on/off state, for the checksums.</summary>
        private static JObject ThemeJson(ThemeState t) => new JObject
        {
            ["Name"] = t.Name,
            ["ThemeIndex"] = t.Index,
            ["Groups"] = new JArray(t.Groups.Select(g => new JObject { ["GroupNumber"] = g.GroupNumber, ["Intensity"] = g.Intensity, ["Color"] = g.Color }))
        };

        private static JObject EmptySchedule(int program) => new JObject
        {
            ["Program"] = program, ["StartDate"] = "none", ["EndDate"] = "none", ["Exclusive"] = 0,
            ["Days"] = new JArray(0, 0, 0, 0, 0, 0, 0), ["Entries"] = 0, ["Schedule"] = new JArray()
        };

        /// <summary>Puts the listed items first, in the listed order; the rest keep their order after them.</summary>
        private static void Reorder<T>(List<T> items, List<int> order, Func<T, int> key)
        {
            var sorted = order.Select(n => items.FirstOrDefault(i => key(i) == n)).Where(i => i != null).Distinct().ToList();
            sorted.AddRange(items.Except(sorted).ToList());
            items.Clear();
            items.AddRange(sorted);
        }

        /// <summary>CRC-16/CCITT-FALSE of the compact JSON text.</summary>
        private static ushort Crc(JToken token)
        {
            ushort crc = 0xFFFF;
            foreach (var b in Encoding.UTF8.GetBytes(token.ToString(Formatting.None)))
            {
                crc ^= (ushort)(b << 8);
                for (var bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 0x8000) != 0 ? (ushort)((crc << 1) ^ 0x1021) : (ushort)(crc << 1);
                }
            }
            return crc;
        }

        private static string Iso(DateTime time) => time.ToString("yyyy-MM-dd'T'HH:mm:ss");

        private static int Int(JObject q, string key)
        {
            var token = q[key];
            if (token == null || token.Type == JTokenType.Null) throw new FormatException("no " + key);
            return token.Value<int>();
        }

        private static int OptionalInt(JObject q, string key) => q[key] == null ? 0 : Int(q, key);

        private static int Percent(JObject q, string key)
        {
            var value = Int(q, key);
            if (value < 0 || value > 100) throw new FormatException(key + " out of range");
            return value;
        }

        private static List<int> Ints(JObject q, string key) =>
            (q[key] as JArray ?? throw new FormatException("no " + key)).Select(t => t.Value<int>()).ToList();

        private static string Str(JObject q, string key) =>
            q[key] is JValue value && value.Type == JTokenType.String ? (string)value : throw new FormatException("no " + key);

        private static JObject Ok(params object[] fields)
        {
            var reply = new JObject { ["Status"] = 0 };
            for (var i = 0; i < fields.Length; i += 2)
            {
                reply[(string)fields[i]] = JToken.FromObject(fields[i + 1]);
            }
            return reply;
        }

        private JObject Changed(string change)
        {
            Print("   " + change);
            return Ok();
        }

        private JObject Fail(string why)
        {
            Print("   refused: " + why);
            return new JObject { ["Status"] = 1 };
        }

        private void Print(string line) => Settings.Log?.WriteLine($"[{Name}] {line}");
    }
}
