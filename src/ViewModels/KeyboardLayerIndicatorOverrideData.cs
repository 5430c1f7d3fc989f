/*
 * Four public byte fields, with Size equal to Keycodes.KeycodeLength.
 */
using ObvaTia.Data;

namespace ObvaTia.ViewModels;

public class KeyboardLayerIndicatorOverrideData
{
    public static readonly int Size = Keycodes.KeycodeLength;
    public byte src;
    public byte dst;
    public byte brightness;
    public byte layer;
}
