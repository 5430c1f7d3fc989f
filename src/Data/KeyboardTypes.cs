namespace ObvaTia.Data
{
    public enum KeycodeType
    {
        Basic,
        OEM,
        Extended,
        Indicators,
        Unknown
    }

    /// <summary>
    /// Common, the default, marks catalogue entries shared by every model.
    /// </summary>
    public enum KeycodeUsage
    {
        Common,
        G915,
        G915TKL
    }

    /// <summary>
    /// Types up to DefaultPrivate hold software writable keycodes.
    /// </summary>
    public enum KeyboardLayerType
    {
        Default,
        DefaultPrivate,
        Encoder,
        GKeys,
        LEDOD,
        LEDCurrentScale
    }

    /// <summary>
    /// Hardware Fn keeps one keycode layer; Software Fn stores one block per layer.
    /// </summary>
    public enum KeyboardLayerFnType
    {
        Hardware,
        Software
    }

    /// <summary>
    /// Default marks keys present in every layout.
    /// </summary>
    public enum KeyboardLayerLayoutType
    {
        Default,
        ANSI,
        InternationalISO,
        ISO,
        JIS
    }

    public enum KeyboardDeviceType
    {
        G915,
        G915TKL
    }

    public enum KeyboardDeviceColorType
    {
        Black,
        White
    }
}
