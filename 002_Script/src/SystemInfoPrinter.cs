/*
 * Builds a multi-line report of the screen size and Unity SystemInfo values for the device,
 * graphics, processor, memory and supported features. Each value gets its own label and value line
 * between a header line and a footer line, and the report is returned as a string without being
 * logged.
 */
using UnityEngine;
using System.Text;

internal class SystemInfoPrinter
{
    static public string PrintSystemInfo()
    {
        // The header is written first so the block can be found in a longer log. Each AppendLine
        // ends its line with the platform newline.
        var cache = new StringBuilder().AppendLine("SystemInfo: ------------------------------------------------------");

        // Width and height are read at call time, so they show the current screen or window size.
        cache.AppendLine("Screen Width: " + Screen.width);
        cache.AppendLine("Screen Height: " + Screen.height);
        cache.AppendLine("deviceModel: " + SystemInfo.deviceModel);
        cache.AppendLine("deviceName: " + SystemInfo.deviceName);
        // Enum values such as deviceType print as their member names through string concatenation.
        cache.AppendLine("deviceType: " + SystemInfo.deviceType);
        cache.AppendLine("deviceUniqueIdentifier: " + SystemInfo.deviceUniqueIdentifier);
        cache.AppendLine("graphicsDeviceID: " + SystemInfo.graphicsDeviceID);
        cache.AppendLine("graphicsDeviceName: " + SystemInfo.graphicsDeviceName);
        cache.AppendLine("graphicsDeviceType: " + SystemInfo.graphicsDeviceType);
        cache.AppendLine("graphicsDeviceVendor: " + SystemInfo.graphicsDeviceVendor);
        cache.AppendLine("graphicsDeviceVendorID: " + SystemInfo.graphicsDeviceVendorID);
        cache.AppendLine("graphicsDeviceVersion: " + SystemInfo.graphicsDeviceVersion);
        // graphicsMemorySize and systemMemorySize are reported in megabytes, and
        // processorFrequency in megahertz.
        cache.AppendLine("graphicsMemorySize: " + SystemInfo.graphicsMemorySize);
        cache.AppendLine("graphicsMultiThreaded: " + SystemInfo.graphicsMultiThreaded);
        cache.AppendLine("graphicsShaderLevel: " + SystemInfo.graphicsShaderLevel);
        cache.AppendLine("maxTextureSize: " + SystemInfo.maxTextureSize);
        cache.AppendLine("npotSupport: " + SystemInfo.npotSupport);
        cache.AppendLine("operatingSystem: " + SystemInfo.operatingSystem);
        cache.AppendLine("processorCount: " + SystemInfo.processorCount);
        cache.AppendLine("processorFrequency: " + SystemInfo.processorFrequency);
        cache.AppendLine("processorType: " + SystemInfo.processorType);
        cache.AppendLine("systemMemorySize: " + SystemInfo.systemMemorySize);
        // Marks the boundary between device details and the capability flags below, which print as
        // True or False.
        cache.AppendLine("Support Features>>>>>>>>>>>>>>>");
        cache.AppendLine("supportedRenderTargetCount: " + SystemInfo.supportedRenderTargetCount);
        cache.AppendLine("supports3DTextures: " + SystemInfo.supports3DTextures);
        cache.AppendLine("supportsAccelerometer: " + SystemInfo.supportsAccelerometer);
        cache.AppendLine("supportsComputeShaders: " + SystemInfo.supportsComputeShaders);
        cache.AppendLine("supportsGyroscope: " + SystemInfo.supportsGyroscope);
        cache.AppendLine("supportsImageEffects: " + SystemInfo.supportsImageEffects);
        cache.AppendLine("supportsInstancing: " + SystemInfo.supportsInstancing);
        cache.AppendLine("supportsLocationService: " + SystemInfo.supportsLocationService);
        cache.AppendLine("supportsRawShadowDepthSampling: " + SystemInfo.supportsRawShadowDepthSampling);
        cache.AppendLine("supportsRenderToCubemap: " + SystemInfo.supportsRenderToCubemap);
        cache.AppendLine("supportsShadows: " + SystemInfo.supportsShadows);
        cache.AppendLine("supportsSparseTextures: " + SystemInfo.supportsSparseTextures);
        cache.AppendLine("supportsVibration: " + SystemInfo.supportsVibration);
        // The footer closes the block so the end of the report stays visible in the log.
        cache.AppendLine("SystemInfo End -------------------------------------------");

        return cache.ToString();
    }
}
