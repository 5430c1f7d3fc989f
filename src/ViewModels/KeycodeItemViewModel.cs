/*
 * Wraps one Keycode for display in a keycode list, keeping the original in Code alongside its
 * name, aliases, type and a single-line alias.
 */
using ObvaTia.Data;
using ObvaTia.Frameworks;

namespace ObvaTia.ViewModels;

public class KeycodeItemViewModel : ViewModelBase
{
    public string Name
    {
        get => name;
        private set => SetProperty(ref name, value);
    }
    public string Alias
    {
        get => alias;
        private set => SetProperty(ref alias, value);
    }
    public string Alias2
    {
        get => alias2;
        private set => SetProperty(ref alias2, value);
    }
    public string PrintableAlias
    {
        get => printableAlias;
        private set => SetProperty(ref printableAlias, value);
    }
    public KeycodeType Type
    {
        get => type;
        private set => SetProperty(ref type, value);
    }

    public Keycode Code { get; private set; }

    private string name;
    private string alias;
    private string alias2;
    private string printableAlias;
    private KeycodeType type;

    public KeycodeItemViewModel(Keycode keycode)
    {
        Name = keycode.Name;
        // An empty or missing alias falls back to Name, so Alias is only empty when Name is.
        Alias = string.IsNullOrEmpty(keycode.Alias) ? keycode.Name : keycode.Alias;
        // Alias2 is kept exactly as given and may be null or empty.
        Alias2 = keycode.Alias2;
        // Depends on Alias already being set. Newlines become spaces, so a two-line alias such as
        // "Caps\nLock" prints as "Caps Lock".
        PrintableAlias = Alias.Replace('\n', ' ');
        Type = keycode.Type;
        Code = keycode;
    }
}
