/*
 * Holds the head and tail sequences, the length and the readback value of a KeyboardDFUConfig,
 * with head and tail converted by ToByteArray once at construction.
 */
using ObvaTia.Data;

namespace ObvaTia.ViewModels;

public class KeyboardLayerDFUConfig
{
    public byte[] Head { get; private set; }
    public byte[] Tail { get; private set; }
    public int Length { get; private set; }
    public int Readback { get; private set; }

    public KeyboardLayerDFUConfig(KeyboardDFUConfig config)
    {
        Head = config.head.ToByteArray();
        Tail = config.tail.ToByteArray();
        Length = config.length;
        Readback = config.readback;
    }
}
