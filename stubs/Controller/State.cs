// Stand-in for a lighting controller: the pieces of its state (groups, colours, themes, received
// commands) that the stand-in keeps in memory and a test can read.
using System.Collections.Generic;

namespace Stubs.Controller
{
    /// <summary>A group slot (1-250) with a name, its live intensity (0-100) and its colour id (0 = none).</summary>
    public class GroupState
    {
        public int Number { get; set; }
        public string Name { get; set; }
        public int Intensity { get; set; }
        public int Color { get; set; }

        public override string ToString() => $"group {Number} \"{Name}\" intensity {Intensity} colour {Color}";
    }

    /// <summary>A colour: id, hue 0-360, saturation 0-100. Ids above 250 are colour-wheel colours.</summary>
    public class ColorState
    {
        public int Id { get; set; }
        public int Hue { get; set; }
        public int Sat { get; set; }

        public override string ToString() => $"colour {Id} hue {Hue} sat {Sat}";
    }

    /// <summary>One group's setting within a theme.</summary>
    public class ThemeGroup
    {
        public int GroupNumber { get; set; }
        public int Intensity { get; set; }
        public int Color { get; set; }
    }

    /// <summary>A theme: index (0 = A), name, whether it is on, and its groups.</summary>
    public class ThemeState
    {
        public int Index { get; set; }
        public string Name { get; set; }
        public bool On { get; set; }
        public List<ThemeGroup> Groups { get; set; } = new List<ThemeGroup>();

        public override string ToString() => $"theme {Index} \"{Name}\" {(On ? "on" : "off")} with {Groups.Count} groups";
    }

    /// <summary>A command as it arrived: its name and the request body (empty or JSON).</summary>
    public class ReceivedCommand
    {
        public ReceivedCommand(string name, string request)
        {
            Name = name;
            Request = request;
        }

        public string Name { get; }
        public string Request { get; }

        public override string ToString() => Name + " " + Request;
    }
}
