/*
 * Lets the user choose a connected keyboard, load its keymap description from an embedded JSON
 * resource, edit per-layer keycodes and LED override entries, and write the result back to the
 * device as one binary image. Setting KeyboardDeviceItem clears all per-device state and starts an
 * async load. The load builds the keycode groups and region configs, then takes layers from a
 * device readback or from a cached file on disk before it creates KeyboardLayerItems.
 * UpdateKeyboardConfig checks that required keys are assigned, may cache the layers locally, and
 * builds the image in UploadKeyboardCustomConfig. That image is streamed through HIDPPWrapper,
 * with progress sent to the dispatcher. Every native device call takes hidppRequestLocker, and the
 * refreshing and uploading flags both feed IsLoading and pause the two-minute battery poll.
 */
using ObvaTia.Data;
using ObvaTia.Frameworks;
using ObvaTia.Helpers;
using EBHubNative;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using static ObvaTia.Data.RGBLeds;
using static EBHubNative.HIDPPWrapper;

namespace ObvaTia.ViewModels
{
    /// <summary>
    /// Most state here is touched from the UI thread, but the readback, cache load and upload run
    /// inside Task.Run and read the same fields; the awaits return to the UI context before
    /// collections are rebuilt.
    /// </summary>
    public class KeyLayersViewModel : ViewModelBase
    {
        /// <summary>
        /// The timer starts disabled and is bound to the application dispatcher, so its callback
        /// runs on the UI thread. RefreshKeyboardDevices enables it only once a device is selected.
        /// </summary>
        public KeyLayersViewModel()
        {
            batteryInfoUpdateTimer = new DispatcherTimer(TimeSpan.FromMinutes(2), DispatcherPriority.Background, UpdateKeyboardDeviceBatteryInfoCallback, Application.Current.Dispatcher)
            {
                IsEnabled = false
            };
        }

        // Keycodes
        ViewModelCollection<KeycodeGroupItemViewModel> keycodeGroupItems = new ViewModelCollection<KeycodeGroupItemViewModel>();
        public ViewModelCollection<KeycodeGroupItemViewModel> KeycodeGroupItems
        {
            get => keycodeGroupItems;
            private set => SetProperty(ref keycodeGroupItems, value);
        }

        /// <summary>
        /// Selected keycode group tab. KeycodesDeinitialize sets it to -1, and the next
        /// KeycodesInitialize puts any out-of-range value back to 0.
        /// </summary>
        int keycodeGroupIndex = 0;
        public int KeycodeGroupIndex
        {
            get => keycodeGroupIndex;
            set => SetProperty(ref keycodeGroupIndex, value);
        }

        /// <summary>
        /// Derived from the group count and has no setter, so its change notification is raised by
        /// hand in KeycodesInitialize and KeycodesDeinitialize.
        /// </summary>
        public bool KeycodeInitialized
        {
            get => KeycodeGroupItems.Count > 0;
        }

        /// <summary>
        /// Tracks the usage last pushed to the Keycodes singleton. It starts at Common, so a first
        /// initialize with Common does not call SetUsage and only builds the groups.
        /// </summary>
        KeycodeUsage _keycodeUsage = KeycodeUsage.Common;
        readonly object _keycodeLocker = new object();
        /// <summary>
        /// A different usage clears the groups and switches the singleton. An empty group list is
        /// then rebuilt, so a repeated call with the same usage is a no-op. For example, a call
        /// with a device-specific usage after Common clears and rebuilds, and a second identical
        /// call finds the groups filled and returns.
        /// </summary>
        private void KeycodesInitialize(KeycodeUsage usage)
        {
            lock (_keycodeLocker)
            {
                if (_keycodeUsage != usage)
                {
                    _keycodeUsage = usage;
                    KeycodeGroupItems.Clear();
                    Keycodes.Instance.SetUsage(usage);
                }
                if (KeycodeGroupItems.Count == 0)
                {
                    // GroupBy keeps the order in which each Type first appears in
                    // Keycodes.Instance.Keys, and that order becomes the tab order.
                    var groups = Keycodes.Instance.Keys.GroupBy(items => items.Type).Select(group => group.ToList()).ToList();
                    foreach (var items in groups)
                    {
                        if (items.Count > 0)
                        {
                            var data = new KeycodeGroupItemViewModel(items);
                            // Applying the stored keyword keeps rebuilt groups consistent with the
                            // last FilterKeycodes call.
                            data.Filter(keycodeFilterKeyword);
                            KeycodeGroupItems.Add(data);
                        }
                    }
                    // Groups are never empty here, so groups.Count equals the number of items
                    // added. A -1 left by deinitialize becomes 0.
                    if (KeycodeGroupIndex < 0 || KeycodeGroupIndex >= groups.Count)
                    {
                        KeycodeGroupIndex = 0;
                    }
                    // Raised explicitly so bindings re-read the index even when its value did not
                    // change while the group list was replaced.
                    NotifyOfPropertyChange(nameof(KeycodeGroupIndex));
                    NotifyOfPropertyChange(nameof(KeycodeInitialized));
                }
            }
        }

        /// <summary>
        /// Restores the Common usage and sets the index to -1, so the next initialize starts again
        /// at the first group.
        /// </summary>
        private void KeycodesDeinitialize()
        {
            lock (_keycodeLocker)
            {
                _keycodeUsage = KeycodeUsage.Common;
                KeycodeGroupIndex = -1;
                KeycodeGroupItems.Clear();
                Keycodes.Instance.SetUsage(_keycodeUsage);
                NotifyOfPropertyChange(nameof(KeycodeInitialized));
            }
        }

        /// <summary>
        /// Stored so that groups built later, after a device switch, are filtered the same way as
        /// the current ones.
        /// </summary>
        string keycodeFilterKeyword = string.Empty;
        /// <summary>
        /// Uses the same lock as initialize and deinitialize, so a filter pass never runs while the
        /// group list is being rebuilt.
        /// </summary>
        public void FilterKeycodes(string keyword)
        {
            lock (_keycodeLocker)
            {
                keycodeFilterKeyword = keyword;
                foreach (var item in KeycodeGroupItems)
                {
                    item?.Filter(keyword);
                }
            }
        }

        // Global Data
        public bool IsLoading
        {
            // Both IsRefreshing and IsUploading raise the IsLoading change in their setters,
            // because this property has no backing field.
            get => IsRefreshing || IsUploading;
        }

        /// <summary>
        /// Guards the check-and-set of IsRefreshing. RefreshKeyboardDevices and
        /// ModifyKeyboardDeviceModel both return early if the other already holds the flag, so at
        /// most one of them runs at a time.
        /// </summary>
        readonly object refreshLocker = new object();
        bool isRefreshing = false;
        public bool IsRefreshing
        {
            get => isRefreshing;
            private set
            {
                SetProperty(ref isRefreshing, value);
                NotifyOfPropertyChange(nameof(IsLoading));
            }
        }

        bool isUploading = false;
        public bool IsUploading
        {
            get => isUploading;
            private set
            {
                SetProperty(ref isUploading, value);
                NotifyOfPropertyChange(nameof(IsLoading));
            }
        }

        /// <summary>
        /// Collapsed while an upload runs and made visible once it ends, whether it succeeded or
        /// failed. DismissUploadingTip collapses it again.
        /// </summary>
        Visibility isUploadingDismissButtonVisible = Visibility.Collapsed;
        public Visibility IsUploadingDismissButtonVisible
        {
            get => isUploadingDismissButtonVisible;
            private set => SetProperty(ref isUploadingDismissButtonVisible, value);
        }

        string uploadingTip = string.Empty;
        public string UploadingTip
        {
            get => uploadingTip;
            private set => SetProperty(ref uploadingTip, value);
        }

        double uploadingProgress = 0;
        public double UploadingProgress
        {
            get => uploadingProgress;
            private set => SetProperty(ref uploadingProgress, value);
        }

        /// <summary>
        /// The bar range is fixed at 0..100, and values from the native upload callback are
        /// assigned to UploadingProgress unchanged.
        /// </summary>
        public double UploadingProgressMin
        {
            get => 0;
        }

        public double UploadingProgressMax
        {
            get => 100;
        }

        // Keyboard Layer Items
        ViewModelCollection<string> keyboardLayerIndexs = new ViewModelCollection<string>();
        public ViewModelCollection<string> KeyboardLayerIndexs
        {
            get => keyboardLayerIndexs;
            private set => SetProperty(ref keyboardLayerIndexs, value);
        }

        /// <summary>
        /// The current physical layout, and the layouts the loaded config lists. A non-empty list
        /// lets the device dialog offer a layout choice.
        /// </summary>
        KeyboardLayerLayoutType _keyboardLayout = KeyboardLayerLayoutType.ANSI;
        List<KeyboardLayerLayoutType> _supportLayoutTypes = new List<KeyboardLayerLayoutType>();
        public KeyboardLayerLayoutType KeyboardLayout
        {
            get => _keyboardLayout;
            private set
            {
                // Items are rebuilt only on a real change. ClearKeyboardLayers nulls
                // _keyboardConfig before resetting this to ANSI, so that reset rebuilds nothing.
                if (SetProperty(ref _keyboardLayout, value))
                {
                    UpdateKeyboardLayout();
                }
            }
        }

        ViewModelCollection<KeyboardLayerItemViewModel> keyboardLayerItems = new ViewModelCollection<KeyboardLayerItemViewModel>();
        public ViewModelCollection<KeyboardLayerItemViewModel> KeyboardLayerItems
        {
            get => keyboardLayerItems;
            private set => SetProperty(ref keyboardLayerItems, value);
        }

        /// <summary>
        /// Layer currently edited. It is -1 after a clear and 0 after a load, and
        /// UpdateKeyboardLayerItem compares it with a keycode's MaxLayer.
        /// </summary>
        int keyboardLayerIndex = 0;
        public int KeyboardLayerIndex
        {
            get => keyboardLayerIndex;
            set => SetProperty(ref keyboardLayerIndex, value);
        }

        /// <summary>
        /// Supplies the image head, tail, body length and readback flag. It stays null unless the
        /// loaded config has a dfu section, and uploads return false while it is null.
        /// </summary>
        KeyboardLayerDFUConfig keyboardLayerDFUConfig = null;
        /// <summary>
        /// Per region type: offset into the body, grid size, length, layer count and Fn type. These
        /// place every byte of the uploaded image and of the parsed readback.
        /// </summary>
        Dictionary<KeyboardLayerType, KeyboardLayerConfig> keyboardLayerConfigs = new Dictionary<KeyboardLayerType, KeyboardLayerConfig>();
        /// <summary>
        /// Assigned only when a load or repair finishes. Layout changes rebuild the items from it.
        /// </summary>
        KeyboardConfig _keyboardConfig;

        /// <summary>
        /// A device with a serial gets its own file named by that serial under the data folder.
        /// Without a serial, every device shares the file "config" there.
        /// </summary>
        private string GetCustomKeyboardLayerConfigPath()
        {
            var folder = DataStorage.Data;
            var device = KeyboardDeviceItem;
            if (device != null)
            {
                var serial = KeyboardConfigs.GetSerial(device.Info);
                if (!string.IsNullOrEmpty(serial))
                {
                    return Path.Combine(folder, serial);
                }
            }
            return Path.Combine(folder, "config");
        }

        /// <summary>
        /// Decodes as UTF-8 and returns null for empty text or invalid JSON instead of throwing, so
        /// the caller can go on to try the gzip form.
        /// </summary>
        private List<KeyboardLayer> ParseCustomKeyboardLayerConfig(byte[] data)
        {
            var text = Encoding.UTF8.GetString(data, 0, data.Length);
            if (!string.IsNullOrEmpty(text) && JsonUtil.IsValid(text))
            {
                return JsonUtil.Deserialize<List<KeyboardLayer>>(text);
            }
            return null;
        }

        /// <summary>
        /// Tries plain JSON first and then gzip-compressed JSON. Each attempt swallows its own
        /// exceptions, so a missing, empty or unreadable file gives null.
        /// </summary>
        private List<KeyboardLayer> LoadCustomKeyboardLayerConfig()
        {
            if (FileUtil.ReadBytes(GetCustomKeyboardLayerConfigPath(), out byte[] data))
            {
                try
                {
                    var retval = ParseCustomKeyboardLayerConfig(data);
                    if (retval != null) {
                        return retval;
                    }
                } 
                catch { }
                try 
                {
                    // for compatible with old versions
                    using (var sm = new MemoryStream(data))
                    {
                        using (var dm = new MemoryStream())
                        {
                            using (var gz = new GZipStream(sm, CompressionMode.Decompress))
                            {
                                gz.CopyTo(dm);
                            }
                            dm.Seek(0, SeekOrigin.Begin);
                            return ParseCustomKeyboardLayerConfig(dm.ToArray());
                        }
                    }
                }
                catch { }
            }
            return null;
        }

        /// <summary>
        /// Serializes to JSON, gzips it in memory and writes the bytes to the per-device path.
        /// Every failure is swallowed, so caching never stops the upload that follows. The ref
        /// parameter is not reassigned.
        /// </summary>
        private void SaveCustomKeyboardLayerConfig(ref List<KeyboardLayer> layers)
        {
            var text = JsonUtil.Serialize(layers);
            if (!string.IsNullOrEmpty(text))
            {
                try
                {
                    using (var dm = new MemoryStream(Encoding.UTF8.GetBytes(text)))
                    {
                        using (var sm = new MemoryStream())
                        {
                            // leaveOpen keeps sm open after gz is closed. Otherwise the Seek below
                            // would throw on a disposed stream and the catch would drop the save.
                            using (var gz = new GZipStream(sm, CompressionMode.Compress, true))
                            {
                                dm.CopyTo(gz);
                                // Closing flushes the last compressed block and the gzip footer
                                // into sm. Bytes taken before this would form a truncated stream.
                                gz.Close();
                            }
                            sm.Seek(0, SeekOrigin.Begin);
                            FileUtil.WriteBytes(GetCustomKeyboardLayerConfigPath(), sm.ToArray(), true);
                        }
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Incremented by every ClearKeyboardLayers. A load captures it and compares it after each
        /// await.
        /// </summary>
        int _keyboardLayersLoadId = 0;
        /// <summary>
        /// Steps, in order: clear the old state, read the embedded config off the UI thread, pick
        /// the keycode usage from the device type, and register the region configs and layer
        /// indexes. A worker then overlays the layers from a device readback, or from the cache if
        /// readback fails. Finally the UI thread builds the items and stores the config.
        /// </summary>
        private async void InitializeKeyboardLayers(string configPath)
        {
            // The old state is cleared before the await, and a load whose state was cleared again
            // meanwhile stops after each await, so switching devices never mixes layer configs.
            ClearKeyboardLayers();
            var loadId = _keyboardLayersLoadId;
            var config = await Task.Run(() =>
            {
                return LoadKeyboardConfig(configPath);
            });
            // A missing or unparsable resource leaves the cleared state in place, so no layers are
            // shown.
            if (config == null || loadId != _keyboardLayersLoadId)
            {
                return;
            }
            switch (config.device)
            {
                case KeyboardDeviceType.G915:
                    KeycodesInitialize(KeycodeUsage.G915);
                    break;
                case KeyboardDeviceType.G915TKL:
                    KeycodesInitialize(KeycodeUsage.G915TKL);
                    break;
                default:
                    KeycodesInitialize(KeycodeUsage.Common);
                    break;
            }
            if (config.dfu != null)
            {
                keyboardLayerDFUConfig = new KeyboardLayerDFUConfig(config.dfu);
            }
            // Starts at 1, so the index list always holds at least "0". For example, configs
            // reporting 1 and 3 layers give "0", "1", "2".
            int maxlayer = 1;
            foreach (var items in config.keymaps.configs)
            {
                keyboardLayerConfigs[items.type] = new KeyboardLayerConfig(items);
                if (maxlayer < items.layers)
                {
                    maxlayer = items.layers;
                }
            }
            for (int i = 0; i < maxlayer; i++)
            {
                KeyboardLayerIndexs.Add(i.ToString());
            }
            KeyboardLayerIndex = 0;
            // The region dictionary was just filled, and dictionary changes raise no notification
            // on their own.
            NotifyOfPropertyChange(nameof(CanModifyRGBMapping));
            await Task.Run(() =>
            {
                // Override keyboard custom config
                if (!RetrieveKeyboardCustomConfig(ref config))
                {
                    var cached = LoadCustomKeyboardLayerConfig();
                    if (cached != null)
                    {
                        // LED override entries are appended after the keymap layers when saving.
                        // The cache is therefore accepted only if its non-LED entry count equals
                        // the embedded layer count. For example, 5 embedded layers against a cache
                        // of 5 keymaps plus 3 overrides is accepted.
                        if (cached.Where(layer => layer.type != KeyboardLayerType.LEDOD).Count().Equals(config.keymaps.layers.Count))
                        {
                            config.keymaps.layers = cached;
                        }
                    }
                }
            });
            if (loadId != _keyboardLayersLoadId)
            {
                return;
            }
            // Runs on the UI thread after the worker returns, since it fills bound collections.
            InitializeKeyboardLayerItems(config.keymaps.layers, config.keymaps.layouts);
            _keyboardConfig = config;
        }

        /// <summary>
        /// Reads text from an embedded resource, not from disk. Empty text gives null.
        /// </summary>
        private KeyboardConfig LoadKeyboardConfig(string path)
        {
            var text = FileUtil.GetStringFromEmbeddedResource(path);
            if (!string.IsNullOrEmpty(text))
            {
                return JsonUtil.Deserialize<KeyboardConfig>(text);
            }
            return null;
        }

        /// <summary>
        /// Rebuilds the items, the LED mapping list and the supported layouts from one layer list.
        /// LEDOD entries go to _keyboardRGBMappings. Other layers are kept only if their layout is
        /// Default or matches KeyboardLayout.
        /// </summary>
        private void InitializeKeyboardLayerItems(List<KeyboardLayer> layers, List<KeyboardLayerLayoutType> layoutTypes)
        {
            KeyboardLayerItems.Clear();
            _keyboardRGBMappings.Clear();
            _supportLayoutTypes.Clear();
            if (layoutTypes != null)
            {
                foreach (var type in layoutTypes)
                {
                    _supportLayoutTypes.Add(type);
                }
            }
            foreach (var layer in layers)
            {
                // The indexer throws if a layer's type has no region config, so every layer type
                // in the list needs an entry in keyboardLayerConfigs.
                var config = keyboardLayerConfigs[layer.type];
                if (layer.type == KeyboardLayerType.LEDOD)
                {
                    _keyboardRGBMappings.Add(layer);
                }
                else if (layer.layoutType == KeyboardLayerLayoutType.Default || layer.layoutType == KeyboardLayout)
                {
                    if (config.FnType == KeyboardLayerFnType.Software)
                    {
                        // For software Fn, each key needs one matrix and one code entry per layer.
                        // With Layers 3 and one entry each, matrix[0] is repeated twice and
                        // "00000000" is added twice. This changes the layer objects held by
                        // _keyboardConfig, so later rebuilds find them already padded and add
                        // nothing.
                        if (layer.matrix.Count > 0)
                        {
                            for (int i = layer.matrix.Count; i < config.Layers; i++)
                            {
                                layer.matrix.Add(layer.matrix[0]);
                            }
                        }
                        if (layer.code.Count > 0)
                        {
                            for (int i = layer.code.Count; i < config.Layers; i++)
                            {
                                layer.code.Add("00000000");
                            }
                        }
                    }
                    KeyboardLayerItems.Add(new KeyboardLayerItemViewModel(layer, config.Layers));
                }
            }
        }

        /// <summary>
        /// Bumps the load id first, so an in-flight load drops its results. KeyboardLayout is reset
        /// last, after _keyboardConfig is nulled, so its change handler builds nothing.
        /// </summary>
        private void ClearKeyboardLayers()
        {
            _keyboardLayersLoadId++;
            KeycodesDeinitialize();
            keyboardLayerDFUConfig = null;
            keyboardLayerConfigs.Clear();
            _keyboardRGBMappings.Clear();
            _rgbBrightnessScale = 1;
            RGBMappingChanged = false;
            _needResetDevice = false;
            KeyboardLayerIndexs.Clear();
            KeyboardLayerItems.Clear();
            KeyboardLayerIndex = -1;
            _keyboardConfig = null;
            KeyboardLayout = KeyboardLayerLayoutType.ANSI;
            NotifyOfPropertyChange(nameof(CanModifyRGBMapping));
        }

        /// <summary>
        /// The Left button confirms the dialog. The embedded config is then reloaded, discarding
        /// edits and cached layers, before the items are rebuilt and uploaded. The region configs
        /// and DFU config from the original load are kept.
        /// </summary>
        public async void RepairKeyboardConfig()
        {
            var dlgResult = await UiHelper.Instance.ShowDialogAsync(new Views.Dialogs.ResetKeyboardConfigDialog());
            if (dlgResult != Wpf.Ui.Controls.Interfaces.IDialogControl.ButtonPressed.Left)
            {
                return;
            }
            var config = await Task.Run(() =>
            {
                // reload config file
                return LoadKeyboardConfig(KeyboardDeviceItem.ConfigPath);
            });
            if (config != null && config.keymaps != null && config.keymaps.layers != null)
            {
                InitializeKeyboardLayerItems(config.keymaps.layers, config.keymaps.layouts);
            }
            // Storing the fresh config means later layout switches also rebuild from the defaults.
            _keyboardConfig = config;
            _rgbBrightnessScale = 1;
            // Makes the upload below reset the device if it succeeds, with the brightness scale
            // back at 1.
            _needResetDevice = true;
            UpdateKeyboardConfig(); // write back to keyboard
        }

        /// <summary>
        /// Rebuilds the items for the new layout from the stored config. Layers that are not
        /// Default and do not match the layout drop out.
        /// </summary>
        private void UpdateKeyboardLayout()
        {
            var config = _keyboardConfig;
            if (config != null)
            {
                InitializeKeyboardLayerItems(config.keymaps.layers, config.keymaps.layouts);
            }
        }

        /// <summary>
        /// Stops with a dialog if any required key is missing from every layer. Otherwise a worker
        /// caches the layers when the device cannot read back and then uploads. Success may reset
        /// the device, clears the unsaved flag and hides the tip after 5 seconds. A failure leaves
        /// the message shown with the dismiss button.
        /// </summary>
        public async void UpdateKeyboardConfig()
        {
            // ensure required keys are all set
            var requiredKeys = Keycodes.Instance.RequiredKeys;
            // Add throws on a repeated key, so RequiredKeys must not contain duplicates.
            var requiredKeysStatus = new Dictionary<Keycode, bool>();
            foreach (var key in requiredKeys)
            {
                requiredKeysStatus.Add(key, false);
            }
            foreach (var items in KeyboardLayerItems)
            {
                if (items.Codes != null)
                {
                    foreach (var code in items.Codes)
                    {
                        // The inner loop stops at the first match. Breaking right after the write
                        // also keeps the changed dictionary from being enumerated further.
                        foreach (var key in requiredKeysStatus)
                        {
                            if (key.Key.Equals(code.Code))
                            {
                                requiredKeysStatus[key.Key] = true;
                                break;
                            }
                        }
                    }
                }
            }
            var required = new List<Keycode>();
            foreach (var key in requiredKeysStatus)
            {
                if (!key.Value)
                {
                    required.Add(key.Key);
                }
            }
            if (required.Count > 0)
            {
                await UiHelper.Instance.ShowDialogAsync(new Views.Dialogs.RequiredKeyUnsetDialog(required));
                return;
            }
            // Upload keyboard firmware
            UploadingTip = App.Current.Resources["uploading"] as string;
            UploadingProgress = 0;
            IsUploadingDismissButtonVisible = Visibility.Collapsed;
            IsUploading = true;
            var success = await Task.Run(() =>
            {
                bool uploaded = false;
                try
                {
                    // Readback 0 means the device cannot return its config, so the disk copy is
                    // the only way to restore these edits on the next load. A null DFU config
                    // compares unequal to 0 and skips caching. LED mappings are appended after the
                    // keymap layers, matching the count check in the loader.
                    if (keyboardLayerDFUConfig?.Readback == 0)
                    {
                        var layers = new List<KeyboardLayer>();
                        foreach (var items in KeyboardLayerItems)
                        {
                            layers.Add(items.LayerData);
                        }
                        foreach (var items in _keyboardRGBMappings)
                        {
                            layers.Add(items);
                        }
                        SaveCustomKeyboardLayerConfig(ref layers);
                    }
                    // Exceptions from saving or building the image are caught, so any failure just
                    // reports false.
                    uploaded = UploadKeyboardCustomConfig();
                }
                catch (Exception) { }
                return uploaded;
            });
            IsUploadingDismissButtonVisible = Visibility.Visible;
            if (success)
            {
                if (_needResetDevice)
                {
                    _needResetDevice = false;
                    await Task.Run(() =>
                    {
                        // needs reset rgbconfig
                        try
                        {
                            // The reset takes the same lock as every other native request, so it
                            // cannot overlap a battery poll or enumeration.
                            lock (hidppRequestLocker)
                            {
                                var device = KeyboardDeviceItem.Info;
                                if (device != null)
                                {
                                    HIDPPWrapper.ResetDevice(device.Path, device.Index);
                                }
                            }
                        }
                        catch (Exception) { }
                    });
                }
                RGBMappingChanged = false;
                UploadingTip = App.Current.Resources["upload_success"] as string;

                // dismiss tips            
                try
                {
                    // The source is kept in a field so DismissUploadingTip can end the wait early.
                    // For example, a dismiss after 2 seconds cancels the token, Delay throws, and
                    // the catch skips the second dismiss.
                    updateTipsCancellationToken = new CancellationTokenSource();
                    await Task.Delay(5000, updateTipsCancellationToken.Token);
                    DismissUploadingTip();
                }
                catch (Exception) { }
            }
            else
            {
                UploadingTip = App.Current.Resources["upload_failed"] as string;
            }
        }

        /// <summary>
        /// Returns the localized unsaved marker only while the LED changes are not uploaded. The
        /// RGBMappingChanged setter raises this property's change.
        /// </summary>
        public string ModifyRGBMappingTooltipEnding
        {
            get
            {
                return RGBMappingChanged ? App.Current.Resources["unsaved_with_brackets"] as string : string.Empty;
            }
        }

        /// <summary>
        /// True only when the loaded config defines an LEDOD region. It is notified by hand after
        /// loading and clearing, since it reads the dictionary.
        /// </summary>
        public bool CanModifyRGBMapping
        {
            get
            {
                return keyboardLayerConfigs.ContainsKey(KeyboardLayerType.LEDOD);
            }
        }

        /// <summary>
        /// The scale is sent as the low byte of a 4-byte little-endian field in the LEDCurrentScale
        /// region. It defaults to 1 and is replaced by a readback only when the read value fits in
        /// one byte. Each entry in the mapping list is a raw override of
        /// KeyboardLayerIndicatorOverrideData.Size bytes, written in order at the start of the
        /// LEDOD region.
        /// </summary>
        int _rgbBrightnessScale = 1;
        List<KeyboardLayer> _keyboardRGBMappings = new List<KeyboardLayer>();
        bool rgbMappingChanged = false;
        public bool RGBMappingChanged
        {
            get => rgbMappingChanged;
            private set
            {
                if (SetProperty(ref rgbMappingChanged, value))
                {
                    NotifyOfPropertyChange(nameof(ModifyRGBMappingTooltipEnding));
                }
            }
        }

        /// <summary>
        /// Shows the LED override dialog for the selected device. When the Left button is pressed
        /// and the selection is unchanged, it replaces the stored mappings and the brightness
        /// scale, but only if something differs.
        /// </summary>
        public async void ModifyKeyboardRGBMapping()
        {
            var deviceItem = KeyboardDeviceItem;
            if (deviceItem == null)
            {
                return;
            }
            keyboardLayerConfigs.TryGetValue(KeyboardLayerType.LEDOD, out KeyboardLayerConfig config);
            if (config == null)
            {
                return;
            }
            // Slots left for user mappings: the entries that fit in the region, minus the device's
            // indicators, minus one more when above 1. For example, a 64-byte region of 4-byte
            // entries with 3 indicators gives 16 - 3 = 13, then 12.
            var maxIndicatorCount = config.Length / KeyboardLayerIndicatorOverrideData.Size - RGBLeds.GetIndicatorsCount(deviceItem.DeviceType);
            if (maxIndicatorCount > 1)
            {
                maxIndicatorCount--; // the 0 maybe the system indicator
            }
            List<Tuple<byte, byte, byte>> mappings = new List<Tuple<byte, byte, byte>>();
            foreach (var layer in _keyboardRGBMappings)
            {
                if (layer.rgbmapping != null && layer.rgbmapping.Length == KeyboardLayerIndicatorOverrideData.Size)
                {
                    // Takes bytes 0, 1 and 3 of each entry, skipping byte 2. Entries whose length
                    // is not the entry size are left out of the dialog.
                    mappings.Add(new Tuple<byte, byte, byte>(layer.rgbmapping[0], layer.rgbmapping[1], layer.rgbmapping[3]));
                }
            }
            int layers = 1;
            // Software Fn offers as many layers as the Default region has, otherwise just one. The
            // indexer throws if no Default region exists.
            if (config.FnType == KeyboardLayerFnType.Software)
            {
                layers = keyboardLayerConfigs[KeyboardLayerType.Default].Layers;
            }
            keyboardLayerConfigs.TryGetValue(KeyboardLayerType.LEDCurrentScale, out KeyboardLayerConfig brightnessConfig);
            // Passing null for the brightness tells the dialog that this device has no
            // LEDCurrentScale region.
            var dialogContent = new Views.Dialogs.RGBLedOverrideDialog(deviceItem.DeviceType, mappings, maxIndicatorCount, layers, config.Version, (brightnessConfig != null) ? (int?)_rgbBrightnessScale : null);
            var dlgResult = await UiHelper.Instance.ShowDialogAsync(dialogContent);
            if (dlgResult != Wpf.Ui.Controls.Interfaces.IDialogControl.ButtonPressed.Left)
            {
                return;
            }
            // Compares the device captured before the dialog with the current selection by model
            // and unit id. If the selection changed while the dialog was open, the result is
            // dropped.
            if (!DeviceEquals(deviceItem.Info, KeyboardDeviceItem.Info))
            {
                return;
            }
            bool isRGBMappingDataChanged = false;
            var newBrightnessScale = dialogContent.GetBrightnessScale();
            if (brightnessConfig != null && newBrightnessScale != null &&
                newBrightnessScale != _rgbBrightnessScale)
            {
                isRGBMappingDataChanged = true;
            }
            var newRGBMappings = dialogContent.GetMappings();
            // Counts a change when the brightness differs, the entry count differs, or any entry
            // differs byte by byte from the stored one at the same position.
            if (newRGBMappings.Count != _keyboardRGBMappings.Count)
            {
                isRGBMappingDataChanged = true;
            }
            else if (newRGBMappings.Count > 0)
            {
                for (int i = 0; i < newRGBMappings.Count; i++)
                {
                    if (!newRGBMappings[i].SequenceEqual(_keyboardRGBMappings[i].rgbmapping))
                    {
                        isRGBMappingDataChanged = true;
                        break;
                    }
                }
            }
            if (isRGBMappingDataChanged)
            {
                _keyboardRGBMappings.Clear();
                foreach (var items in newRGBMappings)
                {
                    // Each array is copied, so the stored layers do not share buffers with the
                    // dialog's result.
                    var data = new byte[items.Length];
                    items.CopyTo(data, 0);
                    _keyboardRGBMappings.Add(new KeyboardLayer { type = KeyboardLayerType.LEDOD, rgbmapping = data });
                }
                // Whenever the region exists and the dialog returned a scale, the scale is stored
                // and the next successful upload resets the device, even if only the mappings
                // changed.
                if (brightnessConfig != null && newBrightnessScale != null)
                {
                    _rgbBrightnessScale = newBrightnessScale.Value;
                    _needResetDevice = true;
                }
                // Cleared after a successful upload or by ClearKeyboardLayers.
                RGBMappingChanged = true;
            }
        }

        /// <summary>
        /// Cancels and disposes any pending auto-dismiss delay, then hides the overlay. When the
        /// 5-second delay itself calls this, the token is not yet cancelled, so it is only
        /// disposed.
        /// </summary>
        public void DismissUploadingTip()
        {
            try
            {
                if (updateTipsCancellationToken != null)
                {
                    if (!updateTipsCancellationToken.IsCancellationRequested)
                    {
                        updateTipsCancellationToken.Cancel();
                    }
                    updateTipsCancellationToken.Dispose();
                    updateTipsCancellationToken = null;
                }
            }
            catch (Exception) { }
            IsUploading = false;
            IsUploadingDismissButtonVisible = Visibility.Collapsed;
            UploadingProgress = 0;
        }

        CancellationTokenSource updateTipsCancellationToken = null;

        /// <summary>
        /// A keycode can be placed only on layers up to its MaxLayer. For example, MaxLayer 0 is
        /// accepted only while KeyboardLayerIndex is 0. The index change is raised so bindings that
        /// depend on the current layer refresh. The ref parameter is not reassigned.
        /// </summary>
        public void UpdateKeyboardLayerItem(ref KeyboardLayerItemViewModel layer, Keycode code)
        {
            if (layer != null && code != null && code.MaxLayer >= KeyboardLayerIndex)
            {
                layer.Update(code, KeyboardLayerIndex, false);
                if (IsNotifying)
                {
                    NotifyOfPropertyChange(nameof(KeyboardLayerIndex));
                }
            }
        }

        // Keyboard Device Items      
        ViewModelCollection<KeyboardDeviceViewModel> keyboardDeviceItems = new ViewModelCollection<KeyboardDeviceViewModel>();
        public ViewModelCollection<KeyboardDeviceViewModel> KeyboardDeviceItems
        {
            get => keyboardDeviceItems;
            private set => SetProperty(ref keyboardDeviceItems, value);
        }

        KeyboardDeviceViewModel keyboardDeviceItem = null;
        /// <summary>
        /// Acts only on a real change. A non-null device starts the async layer load and the
        /// property and battery read, both async void, so the setter returns before either
        /// finishes. Null clears the layer state.
        /// </summary>
        public KeyboardDeviceViewModel KeyboardDeviceItem
        {
            get => keyboardDeviceItem;
            set
            {
                if (keyboardDeviceItem != value)
                {
                    SetProperty(ref keyboardDeviceItem, value);
                    if (value != null)
                    {
                        InitializeKeyboardLayers(value.ConfigPath);
                        UpdateKeyboardDeviceExtendedInfo(value);
                    }
                    else
                    {
                        ClearKeyboardLayers();
                    }
                }
            }
        }

        /// <summary>
        /// Identity is the model and unit id byte sequences, not the path, so a device is
        /// recognized across enumerations. A null on either side counts as different.
        /// </summary>
        bool DeviceEquals(DeviceInfo a, DeviceInfo b)
        {
            if (a != null && b != null && a.ModelId.SequenceEqual(b.ModelId) && a.UnitId.SequenceEqual(b.UnitId))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Merges a fresh enumeration into KeyboardDeviceItems: matches are updated in place,
        /// vanished devices removed and new valid ones appended. The selection is kept if its
        /// device is still present, otherwise the first device is chosen. A null enumeration, from
        /// overlap or failure, changes nothing.
        /// </summary>
        public async void RefreshKeyboardDevices()
        {
            var devices = await EnumerateKeyboardDevices();
            if (devices == null)
            {
                return;
            }
            lock (refreshLocker)
            {
                if (IsRefreshing)
                {
                    return;
                }
                IsRefreshing = true;
            }
            DisableKeyboardDeviceBatteryInfoUpdate();
            bool bSelectedDeviceChanged = false;
            // Both loops run backwards so RemoveAt never shifts an unvisited index. Each matched
            // device is removed from the fresh list, so the leftovers are exactly the new devices.
            for (int i = KeyboardDeviceItems.Count - 1; i >= 0; i--)
            {
                bool breplaced = false;
                for (int j = devices.Count - 1; j >= 0; j--)
                {
                    // Invalid devices are pruned during the scan. When KeyboardDeviceItems is
                    // empty this loop never runs, which is why the add loop checks validity again.
                    if (!KeyboardConfigs.IsValid(devices[j]))
                    {
                        devices.RemoveAt(j);
                        continue;
                    }
                    if (DeviceEquals(devices[j], KeyboardDeviceItems[i].Info))
                    {
                        KeyboardDeviceItems[i].Update(devices[j]);
                        devices.RemoveAt(j);
                        breplaced = true;
                        break;
                    }
                }
                if (!breplaced)
                {
                    // The removed item may still be the selection, so the flag forces a new choice
                    // below. Assigning a different item reloads the layers through the setter.
                    if (KeyboardDeviceItem == KeyboardDeviceItems[i])
                    {
                        bSelectedDeviceChanged = true;
                    }
                    KeyboardDeviceItems.RemoveAt(i);
                }
            }
            foreach (var item in devices)
            {
                if (KeyboardConfigs.IsValid(item))
                {
                    KeyboardDeviceItems.Add(new KeyboardDeviceViewModel(item));
                }
            }
            if (KeyboardDeviceItems.Count > 0)
            {
                // An unchanged selection only refreshes its property and battery info, keeping the
                // loaded layers and any unsaved edits.
                if (!bSelectedDeviceChanged && KeyboardDeviceItem != null)
                {
                    UpdateKeyboardDeviceExtendedInfo(KeyboardDeviceItem);
                }
                else
                {
                    KeyboardDeviceItem = KeyboardDeviceItems.FirstOrDefault();
                }
            }
            else
            {
                KeyboardDeviceItem = null;
            }
            if (KeyboardDeviceItem != null)
            {
                // The timer was stopped at the start so no poll runs mid-refresh. It is restarted
                // only when a device is selected.
                EnableKeyboardDeviceBatteryInfoUpdate();
            }
            lock (refreshLocker)
            {
                IsRefreshing = false;
            }
        }

        /// <summary>
        /// Shows the model dialog, then sets only the fields that changed. A new extended model id
        /// also carries whichever derived names differ, and a new layout is sent as the first
        /// matching layout id. On a successful write it re-reads the device properties, applies the
        /// layout and restarts the three named processes.
        /// </summary>
        public async void ModifyKeyboardDeviceModel()
        {
            var deviceItem = KeyboardDeviceItem;
            if (deviceItem == null)
            {
                return;
            }
            var dialogContent = new Views.Dialogs.DeviceModifyDialog(deviceItem.DeviceType, deviceItem.PropertyInfo.ExtendedModelId, KeyboardLayout, _supportLayoutTypes != null && _supportLayoutTypes.Count > 0);
            var dlgResult = await UiHelper.Instance.ShowDialogAsync(dialogContent);
            if (dlgResult != Wpf.Ui.Controls.Interfaces.IDialogControl.ButtonPressed.Left)
            {
                return;
            }
            if (!DeviceEquals(deviceItem.Info, KeyboardDeviceItem.Info))
            {
                return;
            }
            var deviceType = dialogContent.DeviceType;
            var extModelId = dialogContent.ExtendedModelId;
            var keyboardLayout = dialogContent.LayoutType;
            var bneedChanged = false;
            var propertyInfo = new DevicePropertyInfo();

            // An extended model id of 0 or one equal to the current id is ignored. Both model name
            // fields receive the same name.
            if (extModelId > 0 && deviceItem.PropertyInfo.ExtendedModelId != extModelId)
            {
                propertyInfo.ExtendedModelId = extModelId;
                var deviceName = KeyboardConfigs.GetDeviceName(deviceType, extModelId);
                var modelName = KeyboardConfigs.GetModelName(deviceType, extModelId);
                if (!string.Equals(deviceItem.PropertyInfo.DeviceName, deviceName))
                {
                    propertyInfo.DeviceName = deviceName;
                }
                if (!string.Equals(deviceItem.PropertyInfo.ModelName1, modelName))
                {
                    propertyInfo.ModelName1 = modelName;
                }
                if (!string.Equals(deviceItem.PropertyInfo.ModelName2, modelName))
                {
                    propertyInfo.ModelName2 = modelName;
                }
                bneedChanged = true;
            }
            if (KeyboardLayout != keyboardLayout)
            {
                propertyInfo.KeyboardLayout = KeyboardConfigs.GetFirstOrDefaultLayoutId(deviceType, keyboardLayout);
                bneedChanged = true;
            }
            if (!bneedChanged)
            {
                return;
            }
            // Shares the refresh guard, so this write never overlaps a device refresh. Returning
            // here also skips the write.
            lock (refreshLocker)
            {
                if (IsRefreshing)
                {
                    return;
                }
                IsRefreshing = true;
            }
            if (await SetDevicePropertyInfo(deviceItem.Info.Path, deviceItem.Info.Index, propertyInfo))
            {
                deviceItem.UpdatePropertyInfo(await GetDevicePropertyInfo(deviceItem.Info.Path, deviceItem.Info.Index));
                // Assigning a different layout rebuilds the items through UpdateKeyboardLayout.
                KeyboardLayout = keyboardLayout;
                await RestartLogitechGHub();
            }
            lock (refreshLocker)
            {
                IsRefreshing = false;
            }
        }

        /// <summary>
        /// Kills three named processes on a worker thread. Only the executable path captured from
        /// the second one is relaunched, and nothing starts if that path could not be read.
        /// </summary>
        private Task RestartLogitechGHub()
        {
            return Task.Run(() =>
            {
                KillAndGetProcessFileName("lghub");
                string hub = KillAndGetProcessFileName("lghub_system_tray");
                KillAndGetProcessFileName("lghub_agent");
                if (!string.IsNullOrEmpty(hub))
                {
                    StartProcess(hub);
                }
            });
        }

        /// <summary>
        /// Returns the main module path of the last matching process whose path could be read, or
        /// empty. Each process is killed and waited on, its errors are swallowed so the rest still
        /// run, and Close releases the handle either way.
        /// </summary>
        private string KillAndGetProcessFileName(string processName)
        {
            string name = string.Empty;
            Process[] processes = Process.GetProcessesByName(processName);
            if (processes != null && processes.Length > 0)
            {
                foreach (Process p in processes)
                {
                    try
                    {
                        if (!string.IsNullOrEmpty(p.MainModule?.FileName))
                        {
                            name = p.MainModule.FileName;
                        }
                        p.Kill();
                        p.WaitForExit();
                    }
                    catch (Exception) { }
                    p.Close();
                }
            }
            return name;
        }

        /// <summary>
        /// Launches through the native CreateProcess wrapper with the working directory set to the
        /// executable's folder. Any failure is swallowed.
        /// </summary>
        private void StartProcess(string fileName)
        {
            try
            {
                var path = FileUtil.GetDirectoryName(fileName);
                StartupInfo startupInfo = new StartupInfo();
                ProcessInfo processInfo = new ProcessInfo();
                NativeWrapper.Win32CreateProcess(fileName, null, false, 0x08000220, path, ref startupInfo, ref processInfo);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// The property and battery reads sit in separate try blocks, so a failed property read
        /// still lets the battery read run. Applying the device's layout can rebuild the layer
        /// items.
        /// </summary>
        private async void UpdateKeyboardDeviceExtendedInfo(KeyboardDeviceViewModel keyboardDevice)
        {
            if (keyboardDevice == null)
            {
                return;
            }
            try
            {
                var propertyInfo = await GetDevicePropertyInfo(keyboardDevice.Info.Path, keyboardDevice.Info.Index);
                if (propertyInfo != null)
                {
                    keyboardDevice.UpdatePropertyInfo(propertyInfo);
                    KeyboardLayout = keyboardDevice.KeyboardLayout;
                }
            }
            catch { }

            try
            {
                var batteryInfo = await GetBatteryInfo(keyboardDevice.Info.Path, keyboardDevice.Info.Index);
                if (batteryInfo != null)
                {
                    keyboardDevice.UpdateBatteryInfo(batteryInfo);
                }
            }
            catch { }
        }

        /// <summary>
        /// Makes an overlapping enumeration return null at once instead of queuing. Null also comes
        /// back when the native enumeration throws.
        /// </summary>
        bool isEnumeratingKeyboardDevices = false;
        readonly object enumerateKeyboardDevicesLocker = new object();
        private async Task<List<DeviceInfo>> EnumerateKeyboardDevices()
        {
            return await Task.Run(() =>
            {
                lock (enumerateKeyboardDevicesLocker)
                {
                    if (isEnumeratingKeyboardDevices)
                    {
                        return null;
                    }
                    isEnumeratingKeyboardDevices = true;
                }
                List<DeviceInfo> devices = null;
                try
                {
                    lock (hidppRequestLocker)
                    {
                        devices = HIDPPDeviceManager.Enumrate();
                    }
                }
                catch (Exception) {}
                lock (hidppRequestLocker)
                {
                    isEnumeratingKeyboardDevices = false;
                }
                return devices;
            });
        }

        /// <summary>
        /// Ticks every two minutes on the UI thread while enabled.
        /// </summary>
        readonly DispatcherTimer batteryInfoUpdateTimer;

        private void EnableKeyboardDeviceBatteryInfoUpdate()
        {
            batteryInfoUpdateTimer.IsEnabled = true;
        }

        private void DisableKeyboardDeviceBatteryInfoUpdate()
        {
            batteryInfoUpdateTimer.IsEnabled = false;
        }

        /// <summary>
        /// Skips a tick while an upload or refresh holds the device. The selection is captured
        /// first, so a later change does not redirect the read.
        /// </summary>
        private async void UpdateKeyboardDeviceBatteryInfoCallback(object sender, EventArgs e)
        {
            if (IsUploading || IsRefreshing)
            {
                return;
            }
            var keyboardDevice = KeyboardDeviceItem;
            if (keyboardDevice == null)
            {
                return;
            }
            var device = keyboardDevice.Info;
            if (device == null)
            {
                return;
            }
            var batteryInfo = await GetBatteryInfo(device.Path, device.Index);
            if (batteryInfo != null)
            {
                keyboardDevice.UpdateBatteryInfo(batteryInfo);
            }
        }

        /// <summary>
        /// Serializes every native request made here: enumeration, battery, property get and set,
        /// reset, upload and readback. A battery poll therefore waits for a running upload.
        /// </summary>
        readonly object hidppRequestLocker = new object();
        private Task<BatteryInfo> GetBatteryInfo(string path, byte index)
        {
            return Task.Run(() =>
            {
                BatteryInfo info = new BatteryInfo();
                try
                {
                    lock (hidppRequestLocker)
                    {

                        // A failed or throwing read gives null.
                        if (!HIDPPDeviceManager.GetBatteryInfo(path, index, ref info))
                        {
                            info = null;
                        }
                    }
                }
                catch (Exception) { info = null; }
                return info;
            });
        }

        /// <summary>
        /// Same pattern as the battery read: a false return or an exception gives null.
        /// </summary>
        private Task<DevicePropertyInfo> GetDevicePropertyInfo(string path, byte index)
        {
            return Task.Run(() =>
            {
                DevicePropertyInfo info = new DevicePropertyInfo();
                try
                {
                    lock (hidppRequestLocker)
                    {
                        if (!HIDPPWrapper.GetDeviceProperty(path, index, ref info))
                        {
                            info = null;
                        }
                    }
                }
                catch (Exception) { info = null; }
                return info;
            });
        }

        /// <summary>
        /// Returns false when the native update reports failure or throws.
        /// </summary>
        private Task<bool> SetDevicePropertyInfo(string path, byte index, DevicePropertyInfo propertyInfo)
        {
            return Task.Run<bool>(() =>
            {
                bool result = false;
                try
                {
                    lock (hidppRequestLocker)
                    {
                        result = HIDPPWrapper.UpdateDeviceProperty(path, index, ref propertyInfo);
                    }
                }
                catch (Exception) { }
                return result;
            });
        }

        /// <summary>
        /// Builds head, body and tail, in that order; the body is DFU Length bytes. Keycodes, LED
        /// overrides and the brightness scale are placed at region offsets, gaps between regions
        /// become 0xff, and bytes not written stay 0. The image is then sent under the native lock.
        /// </summary>
        private bool UploadKeyboardCustomConfig()
        {
            // Get device
            if (KeyboardDeviceItem == null)
            {
                return false;
            }
            var device = KeyboardDeviceItem.Info;
            if (device == null)
            {
                return false;
            }

            // Fill layers
            if (keyboardLayerDFUConfig == null)
            {
                return false;
            }
            // For example, a 16-byte head, 1024-byte body and 8-byte tail give 1048 bytes, with
            // the tail copied at 16 + 1024 = 1040.
            var buf = new byte[keyboardLayerDFUConfig.Head.Length + keyboardLayerDFUConfig.Length + keyboardLayerDFUConfig.Tail.Length];
            keyboardLayerDFUConfig.Head.CopyTo(buf, 0);
            keyboardLayerDFUConfig.Tail.CopyTo(buf, keyboardLayerDFUConfig.Head.Length + keyboardLayerDFUConfig.Length);

            var rgbIndicatorOverride = new Dictionary<byte/*src*/, KeyboardLayerIndicatorOverrideData>();
            KeyboardLayerConfig config = null;
            foreach (KeyboardLayerItemViewModel items in KeyboardLayerItems)
            {
                if (items.Codes != null && keyboardLayerConfigs.TryGetValue(items.Type, out config))
                {
                    for (int i = 0; i < items.Codes.Count; i++)
                    {
                        KeyboardLayerKeycodeData codeData = items.Codes[i];
                        // The key's row and column index the region grid, shifted past the head.
                        // For example, row 2 and column 3 with 21 columns, 4-byte keycodes, a
                        // 16-byte head and offset 0 give (3 + 42) * 4 + 16 = 196.
                        var offset = (codeData.Matrix[1] + codeData.Matrix[0] * config.Columns) * Keycodes.KeycodeLength + keyboardLayerDFUConfig.Head.Length + config.Offset;
                        // With software Fn, the code at position i belongs to layer i, one full
                        // grid further on. For example, 21 * 6 * 4 = 504 bytes per layer.
                        if (i > 0 && config.FnType == KeyboardLayerFnType.Software)
                        {
                            offset += config.Columns * config.Rows * Keycodes.KeycodeLength * i;
                        }
                        // A position outside the buffer throws, and the caller's catch turns that
                        // into a failed upload.
                        codeData.Code.CopyTo(buf, offset);
                    }
                }

                // Only layers with a positive ldidx add indicator overrides. Each set indicator
                // maps the device's indicator slot to this layer's ldidx, and the dictionary key
                // makes a later item overwrite an earlier one for the same slot.
                if (items.LayerData != null && items.LayerData.ldidx != null && items.LayerData.ldidx > 0)
                {
                    if (keyboardLayerConfigs.TryGetValue(KeyboardLayerType.LEDOD, out config))
                    {
                        for (int index = 0; index < items.Indicators.Count; index++)
                        {
                            IndicatorType? item = items.Indicators[index];
                            if (item != null && (byte)item.Value > 0)
                            {
                                var indicatorIndex = GetIndicatorIndex(KeyboardDeviceItem.DeviceType, item.Value);
                                if (indicatorIndex != null)
                                {
                                    byte layerIndex = (byte)index;
                                    // For layer position 0, LED regions with a version above 0 use
                                    // the device's default layer number instead of 0.
                                    if (index == 0)
                                    {
                                        if (config.Version > 0)
                                        {
                                            layerIndex = GetDefaultLayer(KeyboardDeviceItem.DeviceType, config.Version);
                                        }                                        
                                    }
                                    byte brightness = GetLedBrightness(KeyboardDeviceItem.DeviceType, indicatorIndex.Value);
                                    rgbIndicatorOverride[indicatorIndex.Value] = new KeyboardLayerIndicatorOverrideData { 
                                        src = indicatorIndex.Value, dst = items.LayerData.ldidx.Value, brightness = brightness, layer = layerIndex };
                                }
                            }
                        }
                    }
                }
            }

            // User mappings are written first, then indicator overrides, each entry-sized. Writing
            // stops once the running offset reaches the region length. For example, a 16-byte
            // region of 4-byte entries holds 3 mappings plus only the first override.
            if (keyboardLayerConfigs.TryGetValue(KeyboardLayerType.LEDOD, out config))
            {
                var padding = 0;
                foreach (var mapping in _keyboardRGBMappings)
                {
                    if (padding >= config.Length)
                    {
                        break;
                    }
                    if (mapping.rgbmapping != null && mapping.rgbmapping.Length == KeyboardLayerIndicatorOverrideData.Size)
                    {
                        mapping.rgbmapping.CopyTo(buf, padding + keyboardLayerDFUConfig.Head.Length + config.Offset);
                        padding += mapping.rgbmapping.Length;
                    }
                }
                foreach (var items in rgbIndicatorOverride)
                {
                    if (padding >= config.Length)
                    {
                        break;
                    }
                    var data = new byte[KeyboardLayerIndicatorOverrideData.Size];
                    data[0] = items.Value.src;
                    data[1] = items.Value.dst;
                    data[2] = items.Value.brightness;
                    data[3] = items.Value.layer;
                    data.CopyTo(buf, padding + keyboardLayerDFUConfig.Head.Length + config.Offset);
                    padding += data.Length;
                }
            } 

            // Four little-endian bytes with only the low byte taken from the scale, so a scale of
            // 200 is written as C8 00 00 00. The readback parser reads the same layout.
            if (keyboardLayerConfigs.TryGetValue(KeyboardLayerType.LEDCurrentScale, out config))
            {
                var padding = keyboardLayerDFUConfig.Head.Length + config.Offset;
                int lp = 0;
                buf[padding + lp++] = (byte)(_rgbBrightnessScale & 0xFF);
                buf[padding + lp++] = 0;
                buf[padding + lp++] = 0;
                buf[padding + lp++] = 0;
            }

            // Fill with 0xff
            List<KeyboardLayerConfig> allConfigs = new List<KeyboardLayerConfig>();
            foreach (var items in keyboardLayerConfigs)
            {
                allConfigs.Add(items.Value);
            }
            allConfigs.Add(new KeyboardLayerConfig(new KeyboardKeymapConfig { offset = keyboardLayerDFUConfig.Length, rows = 0, columns = 0, type = KeyboardLayerType.Default })); // add [Tail]
            allConfigs.Sort((x, y) => x.Offset.CompareTo(y.Offset));
            for (int i = 1; i < allConfigs.Count; i++)
            {
                var previous = allConfigs[i - 1].Offset + allConfigs[i - 1].Length + keyboardLayerDFUConfig.Head.Length;
                var next = allConfigs[i].Offset + keyboardLayerDFUConfig.Head.Length;
                for (int j = previous; j < next; j++)
                {
                    buf[j] = 0xff;
                }
            }

            // Upload to keyboard
            lock (hidppRequestLocker)
            {
                // The upload runs on a worker thread, so each progress value is marshalled to the
                // dispatcher before it reaches the bound property. The lock is held for the whole
                // transfer.
                return HIDPPWrapper.UpdateCustomConfig(device.Path, device.Index, buf, (double progress) =>
                {
                    // show upload progress
                    DispatcherUtil.Invoke(() => { UploadingProgress = progress; });
                });
            }
        }

        /// <summary>
        /// Reads the firmware config back and rewrites keyboardConfig's layers in place: keycodes
        /// for software-writable layers, LED override entries and the brightness scale. It returns
        /// false when readback is unsupported, no device is selected, the length is 0 or the read
        /// is short.
        /// </summary>
        private bool RetrieveKeyboardCustomConfig(ref KeyboardConfig keyboardConfig)
        {
            if (keyboardLayerDFUConfig?.Readback == 0)
            {
                // readback not supported
                return false;
            }
            // Get device to read back the firmware data
            if (KeyboardDeviceItem == null)
            {
                return false;
            }
            var device = KeyboardDeviceItem.Info;
            if (device == null)
            {
                return false;
            }

            // Judge buffer length
            int length = 0;
            // The buffer covers the body only, up to the furthest region end. For example, regions
            // at 0 of length 504 and at 1024 of length 64 give 1088. Offsets below are therefore
            // not shifted by the head, unlike in the upload.
            foreach (var items in keyboardConfig.keymaps.configs)
            {
                var len = items.offset + items.length;
                if (length < len)
                {
                    length = len;
                }
            }
            if (length <= 0)
            {
                return false;
            }
            var buf = new byte[length];

            // Retrieve from keyboard
            lock (hidppRequestLocker)
            {
                // A short read shrinks the buffer to the bytes actually received, and an error
                // code empties it. The parsing below indexes by configured offsets, so anything
                // shorter than the full length counts as a failed readback.
                var retCode = HIDPPWrapper.GetCustomConfig(device.Path, device.Index, buf);
                if (retCode != buf.Length)
                {
                    // resize and keep valid data
                    Array.Resize(ref buf, Math.Max(retCode, 0));
                }
            }
            if (buf.Length < length)
            {
                // retrieve failed
                return false;
            }

            // Parse buffer
            keyboardLayerConfigs.TryGetValue(KeyboardLayerType.Default, out KeyboardLayerConfig config);
            // The embedded LED entries are dropped before the device's are appended, so overrides
            // never appear twice.
            keyboardConfig.keymaps.layers.RemoveAll(layer => layer.type == KeyboardLayerType.LEDOD);
            foreach (var items in keyboardConfig.keymaps.layers)
            {
                // The region config is looked up again only when the layer type changes. A type
                // without a config leaves it null and skips the layer.
                if (config?.Type != items.type)
                {
                    keyboardLayerConfigs.TryGetValue(items.type, out config);
                }
                if (config != null)
                {
                    // Relies on the enum order: only types up to DefaultPrivate that have a matrix
                    // are read, and their code list is rebuilt from scratch.
                    if (items.type <= KeyboardLayerType.DefaultPrivate &&
                        items.matrix != null && items.matrix.Count > 0) // code can only parse from software writable layout
                    {
                        items.code = new List<string>();
                        for (int i = 0; i < items.matrix.Count; i++)
                        {
                            int[] loc = items.matrix[i];
                            int c = (loc[1] + loc[0] * config.Columns) * Keycodes.KeycodeLength + config.Offset;
                            // Only the first matrix entry is read. Software Fn reads one code per
                            // layer by stepping a whole grid, so Layers 3 gives codes at c, c +
                            // grid and c + 2 * grid; other Fn types take a single code and stop.
                            if (i == 0)
                            {
                                items.code.Add(StringUtil.ToHexString(buf, c, Keycodes.KeycodeLength, false));
                                if (config.FnType == KeyboardLayerFnType.Software)
                                {
                                    for (int j = 1; j < config.Layers; j++)
                                    {
                                        c += config.Columns * config.Rows * Keycodes.KeycodeLength;
                                        items.code.Add(StringUtil.ToHexString(buf, c, Keycodes.KeycodeLength, false));
                                    }
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            // Parse led overrides
            if (keyboardLayerConfigs.TryGetValue(KeyboardLayerType.LEDOD, out config))
            {
                int offset = 0;
                // Walks the region one entry at a time. An entry is kept only when its first byte
                // is a valid LED index for this device, and other slots are skipped.
                while (offset < config.Length)
                {
                    var idx = config.Offset + offset;
                    if (IsValidLedIndex(KeyboardDeviceItem.DeviceType, buf[idx]))
                    {
                        var data = new byte[KeyboardLayerIndicatorOverrideData.Size];
                        Array.Copy(buf, idx, data, 0, KeyboardLayerIndicatorOverrideData.Size);
                        keyboardConfig.keymaps.layers.Add(new KeyboardLayer { type = KeyboardLayerType.LEDOD, rgbmapping = data });
                    }
                    offset += KeyboardLayerIndicatorOverrideData.Size;
                }
            }

            // Parse led brightness scale
            if (keyboardLayerConfigs.TryGetValue(KeyboardLayerType.LEDCurrentScale, out config))
            {
                var offset = config.Offset;
                // Little-endian 32-bit read. For example, bytes 64 00 00 00 give 100. A value
                // above 0xFF is ignored, leaving the scale at the 1 set when the state was
                // cleared.
                uint value = buf[offset] + ((uint)buf[offset + 1] << 8) + ((uint)buf[offset + 2] << 16) + ((uint)buf[offset + 3] << 24);
                if (value <= 0xff)
                {
                    _rgbBrightnessScale = (int)value;
                }
            }

            return true;
        }

        /// <summary>
        /// Set by repair and by brightness changes. The next successful upload consumes it, and
        /// ClearKeyboardLayers resets it.
        /// </summary>
        bool _needResetDevice = false;
    }
}
