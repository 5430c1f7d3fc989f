/*
 * Holds the editable state of the RGB LED override dialog: a list of mapping rows, each sending a
 * source LED to a destination LED on a layer, plus an optional brightness scale. The constructor
 * builds the LED and layer choice lists for the device, turns the incoming tuples into rows and
 * drops invalid ones. Add and Remove edit the rows within the maximum count, and GetMappings
 * prunes invalid rows again before packing each row into a byte array. The brightness control is
 * shown only when a scale was passed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ObvaTia.Data;
using ObvaTia.Frameworks;
using ObvaTia.Views.Pages;

namespace ObvaTia.Views.Dialogs
{
    public class RGBLedOverrideDialogViewModel : ViewModelBase
    {        
        private readonly KeyboardDeviceType deviceType;
        private readonly int maxCount;

        /// <summary>
        /// The scale is clamped to 1..8. It is shown in yellow from 4 upward and in red from 6
        /// upward.
        /// </summary>
        private readonly int _minBrightnessScale = 1;
        private readonly int _safeBrightnessScale = 4;
        private readonly int _unsafeBrightnessScale = 6;
        private readonly int _maxBrightnessScale = 8;
        private int _currentBrightnessScale = 1;
        public int MinBrightnessScale => _minBrightnessScale;
        public int MaxBrightnessScale => _maxBrightnessScale;
        public int CurrentBrightnessScale
        {
            get => _currentBrightnessScale;
            set
            {
                if (SetProperty(ref _currentBrightnessScale, value))
                {
                    NotifyOfPropertyChange("CurrentBrightnessScaleString");
                    NotifyOfPropertyChange("CurrentBrightnessScaleBrush");
                }
            }
        }
        public string CurrentBrightnessScaleString => $"x {CurrentBrightnessScale}";
        /// <summary>
        /// For example, a scale of 3 uses the theme's primary text brush, 4 or 5 uses yellow, and 6
        /// to 8 uses red.
        /// </summary>
        public SolidColorBrush CurrentBrightnessScaleBrush {
            get
            {
                if (CurrentBrightnessScale < _safeBrightnessScale)
                {
                    return Application.Current.Resources["TextFillColorPrimaryBrush"] as SolidColorBrush;
                }
                else if (CurrentBrightnessScale < _unsafeBrightnessScale)
                {
                    return new SolidColorBrush(Colors.Yellow);
                }
                return new SolidColorBrush(Colors.Red);
            }
        }
        public Visibility BrightnessScaleVisible { get; private set; }

        private List<RGBLedItem> rgbLedItems = new List<RGBLedItem>();
        private List<byte> rgbLedLayers = new List<byte>();
        private ViewModelCollection<RGBMappingItem> rgbMappingItems = new ViewModelCollection<RGBMappingItem>();
        public ViewModelCollection<RGBMappingItem> RGBMappingItems
        {
            get => rgbMappingItems;
            private set => SetProperty(ref rgbMappingItems, value);
        }
        public bool IsAddEnable => RGBMappingItems.Count < maxCount;
        public RGBLedOverrideDialogViewModel(KeyboardDeviceType keyboardDeviceType, List<Tuple<byte, byte, byte>> mappings, int maxMappingCount, int maxLayerCount, int version, int? brightnessScale)
        {
            deviceType = keyboardDeviceType;
            maxCount = maxMappingCount;
            var leds = RGBLeds.LedIndexs(keyboardDeviceType);
            if (leds != null)
            {
                rgbLedItems.Clear();
                foreach (var led in leds)
                {
                    rgbLedItems.Add(new RGBLedItem(led));
                }
            }
            rgbLedLayers.Clear();
            // When version is positive, the device's default layer goes first, so it becomes the
            // first choice and the layer that Add uses. Layers 0 to maxLayerCount - 1 follow it.
            if (version > 0)
            {
                rgbLedLayers.Add(RGBLeds.GetDefaultLayer(keyboardDeviceType, version));
            }
            for (byte i = 0; i < maxLayerCount; ++i)
            {
                rgbLedLayers.Add(i);
            }
            if (mappings != null)
            {
                rgbMappingItems.Clear();
                foreach (var mapping in mappings)
                {
                    // Each tuple is (source index, destination index, layer). The row constructor
                    // needs each nonzero index and the layer to be present in the shared lists.
                    rgbMappingItems.Add(new RGBMappingItem(ref rgbLedItems, ref rgbLedLayers, mapping.Item1, mapping.Item2, mapping.Item3));
                }
                RemoveInvalidMappings(ref rgbMappingItems);
            }
            if (brightnessScale == null)
            {
                BrightnessScaleVisible = Visibility.Collapsed;
            }
            else
            {
                BrightnessScaleVisible = Visibility.Visible;
                CurrentBrightnessScale = brightnessScale.Value;
                // Scales out of range are clamped, so 0 becomes 1 and 10 becomes 8.
                if (CurrentBrightnessScale < MinBrightnessScale)
                {
                    CurrentBrightnessScale = MinBrightnessScale;
                }
                else if (CurrentBrightnessScale > MaxBrightnessScale)
                {
                    CurrentBrightnessScale = MaxBrightnessScale;    
                }
            }
        }

        /// <summary>
        /// Walks backwards so that RemoveAt does not shift rows still to be checked. Because
        /// &amp;&amp; binds before ||, a row is dropped when it has no source, when it has no
        /// destination, or when it maps an LED to itself on the first layer or on layer 0.
        /// </summary>
        private void RemoveInvalidMappings(ref ViewModelCollection<RGBMappingItem> mappings)
        {
            for (var i = mappings.Count - 1; i >= 0; --i)
            {
                if (mappings[i].Source == null || mappings[i].Destination == null || mappings[i].Source.Index == mappings[i].Destination.Index && (mappings[i].Layer == mappings[i].Layers.First() || mappings[i].Layer == 0))
                {
                    mappings.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// When the limit is reached, it only re-raises IsAddEnable so the add button refreshes. A
        /// new row starts with the first LED as both source and destination on the first layer,
        /// which the pruning treats as invalid until the user changes it.
        /// </summary>
        public void Add()
        {
            if (!IsAddEnable)
            {
                NotifyOfPropertyChange("IsAddEnable");
                return;
            }
            RGBMappingItems.Add(new RGBMappingItem(ref rgbLedItems, ref rgbLedLayers, rgbLedItems.First().Index, rgbLedItems.First().Index, rgbLedLayers.First()));
            NotifyOfPropertyChange("IsAddEnable");
        }

        public void Remove(RGBMappingItem item)
        {
            RGBMappingItems.Remove(item);
            NotifyOfPropertyChange("IsAddEnable");
        }

        /// <summary>
        /// Prunes the live row collection first, so invalid rows also disappear from the view. Each
        /// entry is four bytes: source index, destination index, the device's brightness for the
        /// source LED, and layer.
        /// </summary>
        public List<byte[]> GetMappings()
        {
            var mappings = new List<byte[]>();
            RemoveInvalidMappings(ref rgbMappingItems);
            foreach (var item in rgbMappingItems)
            {
                var mapping = new byte[] { item.Source.Index, item.Destination.Index, RGBLeds.GetLedBrightness(deviceType, item.Source.Index), item.Layer };
                mappings.Add(mapping);
            }
            return mappings;
        }

        public int? GetBrightnessScale()
        {
            // Returns null when the constructor received no scale.
            if (BrightnessScaleVisible == Visibility.Visible)
            {
                return CurrentBrightnessScale;
            }
            return null;
        }

        public class RGBLedItem : ViewModelBase
        {
            public byte Index { get; private set; }
            public string Name { get; private set; }
            public RGBLedItem(RGBLed rgbLed)
            {
                Index = rgbLed.Index;
                Name = rgbLed.Name;
            }
        }
        /// <summary>
        /// One editable row. Every row shares the view model's LED and layer lists, because only
        /// the list references are stored.
        /// </summary>
        public class RGBMappingItem : ViewModelBase
        {
            private RGBLedItem source = null;
            private RGBLedItem destination = null;
            private byte layer = 0;
            private readonly List<RGBLedItem> items;
            private readonly List<byte> layers;
            public RGBLedItem Source
            {
                get => source;
                set => SetProperty(ref source, value);
            }
            public RGBLedItem Destination
            {
                get => destination;
                set => SetProperty(ref destination, value);
            }
            public byte Layer
            { 
                get => layer;
                set => SetProperty(ref layer, value);
            }
            public List<RGBLedItem> Items => items;
            public List<byte> Layers => layers;
            /// <summary>
            /// The layer picker is shown only when there is more than one layer to choose from.
            /// </summary>
            public Visibility LayerVisibility => layers.Count > 1 ? Visibility.Visible : Visibility.Collapsed;

            public RGBMappingItem(ref List<RGBLedItem> rgbLedItems, ref List<byte> rgbLedLayers, byte srcIndex = 0, byte dstIndex = 0, byte dstLayer = 0)
            {                
                items = rgbLedItems;
                layers = rgbLedLayers;
                // An index of 0 leaves that end unset (null), and pruning removes such a row. Any
                // other index must exist in the list, because First throws when nothing matches.
                if (srcIndex != 0)
                {
                    source = items.Where(item => item.Index == srcIndex).First();
                }
                if (dstIndex != 0)
                {
                    destination = items.Where(item => item.Index == dstIndex).First();
                }
                // The layer must be in the list, or First throws.
                layer = Layers.Where(layer => layer == dstLayer).First();
            }
        }
    }
}
