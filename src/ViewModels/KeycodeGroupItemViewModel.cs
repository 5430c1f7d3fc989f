/*
 * Wraps a list of keycodes as item view models under one group, taking its type and localized name
 * from the first keycode. Items returns the full list while the keyword is empty and the filtered
 * list otherwise. Filter rebuilds that filtered list under a lock and refreshes only when the
 * keyword actually changes.
 */
using ObvaTia.Data;
using ObvaTia.Frameworks;

using System.Collections.Generic;
using System.Linq;

namespace ObvaTia.ViewModels;

public class KeycodeGroupItemViewModel : ViewModelBase
{
    public string Name
    {
        get => name;
        private set => SetProperty(ref name, value);
    }
    public KeycodeType Type
    {
        get => type;
        private set => SetProperty(ref type, value);
    }

    public ViewModelCollection<KeycodeItemViewModel> Items
    {
        get
        {
            // The keyword starts empty, so items added in the constructor go into the full list.
            if (!string.IsNullOrEmpty(keyword))
            {
                return filterItems;
            }
            return items;
        }
        private set => SetProperty(ref items, value);
    }
    private string name;
    private KeycodeType type;
    private ViewModelCollection<KeycodeItemViewModel> filterItems = [];
    private ViewModelCollection<KeycodeItemViewModel> items = [];
    private readonly object filterLocker = new object();
    private string keyword = string.Empty;

    public KeycodeGroupItemViewModel(IList<Keycode> keycodes)
    {
        // An empty keycodes list makes First throw, so callers must pass at least one keycode.
        Type = keycodes.First().Type;
        Name = Type.ToLocalizedString();
        foreach (var o in keycodes)
        {
            Items.Add(new KeycodeItemViewModel(o));
        }
    }

    public void Filter(string value)
    {
        lock (filterLocker)
        {
            // Repeating the same keyword does nothing, so neither the list nor Refresh is touched.
            if (!string.Equals(keyword, value))
            {
                keyword = value;
                if (string.IsNullOrEmpty(value))
                {
                    filterItems.Clear();
                }
                else
                {
                    // Case-insensitive substring match on Name, Alias or Alias2. A null property
                    // yields a null comparison, which counts as no match.
                    filterItems = new ViewModelCollection<KeycodeItemViewModel>(items.Where(o =>
                        o.Name?.IndexOf(value, System.StringComparison.OrdinalIgnoreCase) >= 0
                        || o.Alias?.IndexOf(value, System.StringComparison.OrdinalIgnoreCase) >= 0
                        || o.Alias2?.IndexOf(value, System.StringComparison.OrdinalIgnoreCase) >= 0
                    ));
                }
                Refresh();
            }
        }
    }
}
