/*
 * Turns one KeyboardLayer entry into a drawable key that holds a label, a description, an enabled
 * flag and an indicator for each keymap layer. The constructor creates the per-layer slots and
 * fills those that have a code through Update in initial mode. It then converts the entry's unit
 * coordinates to pixels. Update resolves a Keycode into these display values and writes its code
 * back into LayerData as hex. Outside initial mode it also resets higher layers to a default
 * keycode and re-enables them according to the new keycode's MaxLayer, calling itself for each
 * reset.
 */
using ObvaTia.Data;
using ObvaTia.Frameworks;

using System;
using System.Collections.Generic;
using System.Linq;

namespace ObvaTia.ViewModels;

public class KeyboardLayerItemViewModel : ViewModelBase
{
    /// <summary>
    /// Scale from layout units to pixels, so one unit is a 40-pixel cell.
    /// </summary>
    public static readonly double KeyboardLayerPixelsPerUnit = 40.0;

    public double X
    {
        get => x;
        private set => SetProperty(ref x, value);
    }
    public double Y
    {
        get => y;
        private set => SetProperty(ref y, value);
    }
    public double W
    {
        get => w;
        private set => SetProperty(ref w, value);
    }
    public double H
    {
        get => h;
        private set => SetProperty(ref h, value);
    }
    public double KeyW
    {
        get => keyW;
        private set => SetProperty(ref keyW, value);
    }
    public double KeyH
    {
        get => keyH;
        private set => SetProperty(ref keyH, value);
    }
    public double? KeyX2
    {
        get => keyX2;
        private set => SetProperty(ref keyX2, value);
    }
    public double? KeyY2
    {
        get => keyY2;
        private set => SetProperty(ref keyY2, value);
    }
    public double? Radius
    {
        get => radius;
        private set => SetProperty(ref radius, value);
    }

    public ViewModelCollection<string> Names
    {
        get => names;
        private set => SetProperty(ref names, value);
    }
    public ViewModelCollection<string> Descriptions
    {
        get => descriptions;
        private set => SetProperty(ref descriptions, value);
    }
    public ViewModelCollection<bool> Enables
    {
        get => enables;
        private set => SetProperty(ref enables, value);
    }
    public ViewModelCollection<RGBLeds.IndicatorType?> Indicators
    {
        get => indicators;
        private set => SetProperty(ref indicators, value);
    }
    public List<KeyboardLayerKeycodeData> Codes { get; private set; }
    public KeyboardLayerType Type { get; private set; }
    public KeyboardLayer LayerData { get; private set; }
    public KeyboardLayerLayoutType LayoutType { get; private set; }

    private double x;
    private double y;
    private double w;
    private double h;
    private double keyW;
    private double keyH;
    private double? keyX2;
    private double? keyY2;
    private double? radius;
    private ViewModelCollection<string> names = [];
    private ViewModelCollection<string> descriptions = [];
    private ViewModelCollection<bool> enables = [];
    private ViewModelCollection<RGBLeds.IndicatorType?> indicators = [];

    public KeyboardLayerItemViewModel(KeyboardLayer layer, int layerCount)
    {
        LayerData = layer;

        // Codes is built only when layer.code has entries, one per code. An entry without a
        // matching matrix item gets a null Matrix, and with no codes Codes stays null.
        if (layer.code != null && layer.code.Count > 0)
        {
            Codes = [];
            for (int i = 0; i < layer.code.Count; i++)
            {
                Codes.Add(new KeyboardLayerKeycodeData
                {
                    Matrix = layer.matrix != null && layer.matrix.Count > i ? layer.matrix[i] : null,
                    Code = null
                });
            }
        }

        // Slots are created for every layer up to layerCount even when layer.code is shorter, and
        // slots past the codes stay blank and disabled.
        for (int i = 0; i < layerCount; i++)
        {
            Names.Add("");
            Descriptions.Add("");
            Enables.Add(false);
            Indicators.Add(null);
            if (layer.code != null && i < layer.code.Count)
            {
                // Layers are filled in ascending order, so when Update checks the enable rule the
                // MaxLayer values of the lower layers are already set.
                Update(Keycodes.Instance.GetKeycodeByCode(layer.code[i]), i, true);
            }
            // A non-empty label overrides the keycode-derived name on every layer, including slots
            // that have no code.
            if (!string.IsNullOrEmpty(layer.label))
            {
                Names[i] = layer.label;
            }
        }

        Type = layer.type;
        LayoutType = layer.layoutType;
        X = layer.x * KeyboardLayerPixelsPerUnit;
        Y = layer.y * KeyboardLayerPixelsPerUnit;
        // A missing width or height defaults to one unit. For example x 1.5 and w null give X 60,
        // W 40 and KeyW 38, with the key drawn 2 pixels smaller than its cell.
        W = (layer.w ?? 1.0) * KeyboardLayerPixelsPerUnit;
        H = (layer.h ?? 1.0) * KeyboardLayerPixelsPerUnit;
        KeyW = W - 2.0;
        KeyH = H - 2.0;
        // The second corner is set only when both x2 and y2 exist: a positive x2 lowers Y by 2,
        // otherwise X grows by 2. For example x2 0.25 and y2 1 give KeyX2 11 and KeyY2 38, while
        // x2 -0.25 and y2 0 give KeyX2 -7 and KeyY2 0.
        if (layer.x2.HasValue && layer.y2.HasValue)
        {
            KeyX2 = layer.x2 * KeyboardLayerPixelsPerUnit + 1;
            KeyY2 = layer.y2 * KeyboardLayerPixelsPerUnit;
            if (layer.x2 > 0.0)
            {
                KeyY2 -= 2;
            }
            else
            {
                KeyX2 += 2;
            }
        }
        // Round keys get half the smaller side, so W 40 and H 80 give 20. Other keys get a fixed
        // 4.
        Radius = layer.round != null && layer.round.Value ? Math.Min(W, H) / 2.0 : 4.0;
    }

    /// <summary>
    /// Needs a Codes entry at layerIndex and per-layer collections long enough to hold that index.
    /// </summary>
    public void Update(Keycode keycode, int layerIndex, bool initial = false)
    {
        // A null keycode blanks and disables the slot, while its MaxLayer keeps the previous
        // value.
        if (keycode == null)
        {
            Names[layerIndex] = "";
            Descriptions[layerIndex] = "";
            Enables[layerIndex] = false;
            Codes[layerIndex].Code = null;
            Indicators[layerIndex] = null;
            return;
        }

        Names[layerIndex] = string.IsNullOrEmpty(keycode.Alias) ? keycode.Name : keycode.Alias;
        // The description is built before Alias2 replaces the name, so it shows the Alias or Name
        // on one line and never Alias2.
        Descriptions[layerIndex] = $"{keycode.Type.ToLocalizedString()}\n{Names[layerIndex].Replace('\n', ' ')}\n{keycode.Name}";
        if (!string.IsNullOrEmpty(keycode.Alias2))
        {
            Names[layerIndex] = keycode.Alias2;
        }
        bool enable = true;
        // A layer is enabled only if every lower layer's MaxLayer reaches layerIndex. For example,
        // for layer 2, lower MaxLayers of 3 and 1 disable it.
        for (int i = layerIndex - 1; i >= 0; i--)
        {
            if (Codes[i].MaxLayer < layerIndex)
            {
                enable = false;
            }
        }
        Enables[layerIndex] = enable;
        Codes[layerIndex].Code = keycode.Code;
        Codes[layerIndex].MaxLayer = keycode.MaxLayer;
        Indicators[layerIndex] = keycode.IndicatorType;
        if (LayerData != null)
        {
            // Keeps the source layer's code list in step with Codes, stored as a hex string.
            LayerData.code[layerIndex] = keycode.Code.ToHexString(false);
        }

        // Initial fills skip the cascade, because the constructor loop fills the higher layers
        // itself.
        if (!initial)
        {
            // Layers above the new MaxLayer are reset to the first known keycode through recursive
            // calls, each of which can cascade again from that keycode's MaxLayer.
            for (int i = Codes[layerIndex].MaxLayer + 1; i < Codes.Count; i++)
            {
                Update(Keycodes.Instance.Keys.First(), i);
            }

            // This runs after the resets, so its values win. For example, with four layers and
            // MaxLayer 1 set on layer 0, layer 1 is enabled and layers 2 and 3 are disabled.
            for (int i = layerIndex + 1; i < Codes.Count; i++)
            {
                if (keycode.MaxLayer < i)
                {
                    Enables[i] = false;
                }
                else
                {
                    Enables[i] = true;
                }
            }
        }
    }
}
