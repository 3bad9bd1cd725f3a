/*
 * Picks the layout settings for the running device: safe-area top and bottom margins and the
 * canvas scaler's width/height match. A debug override, when set, takes precedence. After that
 * come the listed iPad Pro model strings, then screens narrower than the aspect threshold, and
 * finally a default. The override is kept in a static nullable field and marked with IsDebug, so
 * it stays in effect until cleared.
 */
using UnityEngine;

public struct DeviceType
{
    public readonly float SafeAreaTopMargin;
    public readonly float SafeAreaBottomMargin;
    public readonly float CanvasScalerMatchWidthOrHeight;
    public readonly bool IsDebug;

    public DeviceType(float safeAreaTopMargin, float safeAreaBottomMargin, float canvasScalerMatchWidthOrHeight, bool isDebug = false)
    {
        SafeAreaTopMargin = safeAreaTopMargin;
        SafeAreaBottomMargin = safeAreaBottomMargin;
        CanvasScalerMatchWidthOrHeight = canvasScalerMatchWidthOrHeight;
        IsDebug = isDebug;
    }
}

public static class DeviceTypes
{
    const float VERY_TALL_ASPECT_THRESHOLD = 0.5294118f;

    /// <summary>
    /// Both IPAD_PRO and DEFAULT set the match value to 1. VERY_TALL_GENERIC sets it to 0 and adds
    /// top and bottom margins.
    /// </summary>
    public static readonly DeviceType IPAD_PRO = new DeviceType(safeAreaTopMargin: 0, safeAreaBottomMargin: 20, canvasScalerMatchWidthOrHeight: 1);
    public static readonly DeviceType VERY_TALL_GENERIC = new DeviceType(safeAreaTopMargin: 54, safeAreaBottomMargin: 30, canvasScalerMatchWidthOrHeight: 0);
    public static readonly DeviceType DEFAULT = new DeviceType(safeAreaTopMargin: 0, safeAreaBottomMargin: 0, canvasScalerMatchWidthOrHeight: 1);

    static bool DeviceIsIPadPro
    {
        get {
            // Adding more ipad pros as they come out.
            return SystemInfo.deviceModel == "iPad8,1"
                || SystemInfo.deviceModel == "iPad8,2"
                || SystemInfo.deviceModel == "iPad8,3"
                || SystemInfo.deviceModel == "iPad8,4"
                || SystemInfo.deviceModel == "iPad8,5"
                || SystemInfo.deviceModel == "iPad8,6"
                || SystemInfo.deviceModel == "iPad8,7"
                || SystemInfo.deviceModel == "iPad8,8";
        }
    }

    static bool ScreenIsExtraTall {
        get {
            // The floats are cast before dividing, to avoid integer division. For example, 1080 x
            // 2340 gives about 0.46, which is below the threshold, so the screen counts as extra
            // tall.
            return ((float) Screen.width / (float) Screen.height) < VERY_TALL_ASPECT_THRESHOLD;
        }
    }

    static DeviceType? debugDeviceType;

    /// <summary>
    /// Checks run in a fixed order, so an iPad Pro model string wins over the aspect-ratio test.
    /// </summary>
    public static DeviceType GetDeviceType()
    {
        if (GetDebugDeviceType().HasValue)
        {
            return GetDebugDeviceType().Value;
        }

        if (DeviceIsIPadPro)
        {
            return DeviceTypes.IPAD_PRO;
        }

        if (ScreenIsExtraTall) 
        {
            return VERY_TALL_GENERIC;
        }

        return DEFAULT;
    }

    public static void SetDebugDeviceType(DeviceType deviceType)
    {
        // The given margins are copied into a new value with IsDebug forced to true, so an
        // override can be told apart from a built-in type.
        DeviceType toSet = new DeviceType(
            deviceType.SafeAreaTopMargin,
            deviceType.SafeAreaBottomMargin,
            deviceType.CanvasScalerMatchWidthOrHeight,
            isDebug: true
        );
        debugDeviceType = toSet;
    }

    public static void ClearDebugDeviceType()
    {
        debugDeviceType = null;
    }

    public static DeviceType? GetDebugDeviceType()
    {
        return debugDeviceType;
    }
}
