/*
 * Each Description holds four "<>"-separated parts: a Properties path, a value such as True or 3,
 * choices (empty for the int) and a type.
 */
using System.ComponentModel;

namespace IEProxySwitch.settings
{
    public enum property
    {
        [Description("Properties/showTaskBarNotifications<>True<>True, False<>bool")]
        showTaskBarNotifications,

        [Description("Properties/CheckUpdatesOnStartup<>True<>True, False<>bool")]
        CheckUpdatesOnStartup,

        [Description("Properties/notificationTimeoutSec<>3<><>int")]
        notificationTimeoutSec
    }
}
