namespace Mimenia.SDK.Plugins.UWP
{
    /// <summary>
    /// The device families of the Windows store build.
    /// </summary>
    public enum UwpDeviceFamily
    {
        Desktop,
        Mobile,
        Xbox
    }
}
