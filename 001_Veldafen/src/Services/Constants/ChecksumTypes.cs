/*
 * Names the five list kinds used for checksums: group, color, color wheel, theme and schedule.
 */
namespace Veldafen.Services.Constants;

public static class ChecksumTypes
{
	public const string GROUP_LIST = "GroupList";
	public const string COLOR_LIST = "ColorList";
	public const string COLOR_WHEEL_LIST = "ColorWheelList";
	public const string THEME_LIST = "ThemeList";
	public const string SCHEDULE_LIST = "ScheduleList";
}
