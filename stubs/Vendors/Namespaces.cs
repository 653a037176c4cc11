// Stand-in for small third-party pieces: UnityToolbag's [SortingLayer] field attribute (only marks the field), and the namespaces the scripts import without using anything from them (TMPro, Gamelogic.Extensions, AClockworkBerry, GameAchievementIntegration).
namespace UnityToolbag
{
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class SortingLayerAttribute : UnityEngine.PropertyAttribute { }
}

namespace TMPro { }
namespace Gamelogic.Extensions { }
namespace AClockworkBerry { }
namespace AClockworkBerry.ExtensionMethods { }
namespace GameAchievementIntegration { }
