/*
 * Takes a KeyboardKeymapConfig and copies its keymap settings into properties that only the
 * constructor can set, so callers read them without going back to the source object.
 */
using ObvaTia.Data;

namespace ObvaTia.ViewModels;

public class KeyboardLayerConfig
{
    public KeyboardLayerType Type { get; private set; }
    public KeyboardLayerFnType FnType { get; private set; }
    public int Version { get; private set; }
    public int Layers { get; private set; }
    public int Offset { get; private set; }
    public int Rows { get; private set; }
    public int Columns { get; private set; }
    public int Length { get; private set; }

    /// <summary>
    /// Expects a non-null config, since every field is read from it without a null check.
    /// </summary>
    public KeyboardLayerConfig(KeyboardKeymapConfig config)
    {
        Type = config.type;
        FnType = config.fnType;
        Version = config.version;
        Layers = config.layers;
        Rows = config.rows;
        Columns = config.columns;
        Offset = config.offset;
        Length = config.length;
    }
}
