/*
 * Per-layer record of a matrix entry, keycode bytes and MaxLayer.
 */
namespace ObvaTia.ViewModels;

public class KeyboardLayerKeycodeData
{
    public int[] Matrix;
    public byte[] Code;
    public int Layer;
    public int MaxLayer;
}
