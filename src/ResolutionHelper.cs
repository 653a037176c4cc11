/// <summary>
/// Ratios of the current screen size to a 1920 by 1080 reference; for example, a 1280-wide screen
/// gives UIScalingX 0.6667.
/// </summary>
public static class ResolutionHelper {
    public const float REFERENCE_WIDTH = 1920;
    public const float REFERENCE_HEIGHT = 1080;

    public static float UIScalingX
    {
        get
        {
            return UnityEngine.Screen.width / REFERENCE_WIDTH;
        }
    }

    public static float UIScalingY
    {
        get
        {
            return UnityEngine.Screen.height / REFERENCE_HEIGHT;
        }
    }
}
