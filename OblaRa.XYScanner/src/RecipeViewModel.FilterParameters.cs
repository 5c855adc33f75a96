/*
 * Exposes the selected head's filtering and layer settings to the view as bindable properties,
 * along with the recipe's material, sensitivity and thickness choices. Numeric filter values are
 * read from and written to the object returned by GetSelectedHeadParameters. Each real change sets
 * HasChanges, calls ApplyRecipeToHardware with that object and raises a change notification.
 * Paired boolean properties switch a filter on or off by combining a scanner support check with
 * either the stored value or a local enabled flag, and switching a filter off writes zero through
 * its numeric property. Material, sensitivity and minimum thickness go to scannerRecipe and
 * trigger LoadFilterSettings, while per-layer values are addressed through SelectedLayer.
 */
using OblaRa.Pilot.Recipe;
using OblaRa.XYScanner.Model;
using OblaRa.XYScanner.ViewModel;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

internal partial class RecipeViewModel : ViewModelBase, INotifyPropertyChanged
{
    #region Filtering
    /// <summary>
    /// On/off switch for Z averaging, derived from the scanner's support for a parameter whose name
    /// comes from the string table, and from the stored value.
    /// </summary>
    public bool IsAverageZ
    {
        // If the scanner does not support the parameter, this is false. A nonzero value counts as
        // on: AverageZ 0.5 gives true whatever averageZEnabled holds. At AverageZ 0, the local
        // flag decides, so a filter that was just enabled can show as on before a value is
        // entered.
        get => Scanner.IsParameterSupported(StringTableLoader.GetString(15207)) ? (Math.Abs(AverageZ) < double.Epsilon ? averageZEnabled : Math.Abs(AverageZ) > double.Epsilon) : false;
        set
        {
            averageZEnabled = value;
            // Zero is written through the AverageZ setter, not the field, so the head parameters,
            // HasChanges and the hardware all see the reset.
            if (!averageZEnabled) AverageZ = default(double);
            OnPropertyChanged("AverageZ");
        }
    }
    public double AverageZ
    {
        // Reads 0 when no head parameters are selected.
        get => GetSelectedHeadParameters()?.Filtering.AveragingZ ?? default;
        set
        {
            var hp = GetSelectedHeadParameters();
            if (hp != null)
            {
                // Values within double.Epsilon of the stored one are treated as equal. In that
                // case nothing is marked changed, nothing is sent to hardware and no notification
                // is raised.
                if (Math.Abs(value - hp.Filtering.AveragingZ) < double.Epsilon) return;

                HasChanges = true;
                hp.Filtering.AveragingZ = value;
            }
            // This line is reached with a null hp when no head is selected, so the value is not
            // stored anywhere but ApplyRecipeToHardware and the notification still run.
            ApplyRecipeToHardware(hp);
            OnPropertyChanged("AverageZ");
        }
    }
    public bool IsAverageIntensity
    {
        get => Scanner.IsParameterSupported(StringTableLoader.GetString(15133)) ? (Math.Abs(AverageIntensity) < double.Epsilon ? averageIntensityEnabled : Math.Abs(AverageIntensity) > double.Epsilon) : false;
        set
        {
            averageIntensityEnabled = value;
            if (!averageIntensityEnabled) AverageIntensity = default(double);
            OnPropertyChanged("AverageIntensity");
        }
    }
    public double AverageIntensity
    {
        get => GetSelectedHeadParameters()?.Filtering.AveragingIntensity ?? default;
        set
        {
            var hp = GetSelectedHeadParameters();
            if (hp != null)
            {
                if (Math.Abs(value - hp.Filtering.AveragingIntensity) < double.Epsilon) return;

                HasChanges = true;
                hp.Filtering.AveragingIntensity = value;
            }
            ApplyRecipeToHardware(hp);
            OnPropertyChanged("AverageIntensity");
        }
    }
    public bool IsMedianZ
    {
        // Same rule as IsAverageZ, with isLedPulseActive as the enabled flag. MedianZ is an int,
        // so any nonzero value counts as on.
        get => Scanner.IsParameterSupported(StringTableLoader.GetString(15059)) ? (Math.Abs(MedianZ) < double.Epsilon ? isLedPulseActive : Math.Abs(MedianZ) > double.Epsilon) : false;
        set
        {
            isLedPulseActive = value;
            // Resets to 0 through the MedianZ setter so the change reaches the head parameters and
            // the hardware.
            if (!isLedPulseActive) MedianZ = default(int);
            OnPropertyChanged("MedianZ");
        }
    }
    public int MedianZ
    {
        get => GetSelectedHeadParameters()?.Filtering.MedianZ ?? default;
        set
        {
            var hp = GetSelectedHeadParameters();
            if (hp != null)
            {
                // Integer filter sizes are compared exactly, not within an epsilon.
                if (value == hp.Filtering.MedianZ) return;

                HasChanges = true;
                hp.Filtering.MedianZ = value;
            }
            ApplyRecipeToHardware(hp);
            OnPropertyChanged("MedianZ");
        }
    }
    public bool IsMedianIntensity
    {
        // Same rule as IsMedianZ, with isSurfaceLayerActive holding the enabled state while
        // MedianIntensity is 0.
        get => Scanner.IsParameterSupported(StringTableLoader.GetString(15092)) ? (Math.Abs(MedianIntensity) < double.Epsilon ? isSurfaceLayerActive : Math.Abs(MedianIntensity) > double.Epsilon) : false;
        set
        {
            isSurfaceLayerActive = value;
            if (!isSurfaceLayerActive) MedianIntensity = default(int);
            OnPropertyChanged("MedianIntensity");
        }
    }
    public int MedianIntensity
    {
        get => GetSelectedHeadParameters()?.Filtering.MedianIntensity ?? default;
        set
        {
            var hp = GetSelectedHeadParameters();
            if (hp != null)
            {
                if (value == hp.Filtering.MedianIntensity) return;

                HasChanges = true;
                hp.Filtering.MedianIntensity = value;
            }
            ApplyRecipeToHardware(hp);
            OnPropertyChanged("MedianIntensity");
        }
    }
    public bool IsGapMax         
    {
        // GapMax is backed by the head's FillGapXMax value. The switch reads on when that value is
        // nonzero, or when gapMaxEnabled is set while it is zero.
        get => Scanner.IsParameterSupported(StringTableLoader.GetString(15029)) ? (Math.Abs(GapMax) < double.Epsilon ? gapMaxEnabled : Math.Abs(GapMax) > double.Epsilon) : false;
        set
        {
            gapMaxEnabled = value;
            if (!gapMaxEnabled) GapMax = default(double);
            OnPropertyChanged("GapMax");
        }
    }
    public double GapMax
    {
        get => GetSelectedHeadParameters()?.Filtering.FillGapXMax ?? default;
        set
        {
            var hp = GetSelectedHeadParameters();
            if (hp != null)
            {
                if (Math.Abs(value - hp.Filtering.FillGapXMax) < double.Epsilon) return;
                HasChanges = true;
                hp.Filtering.FillGapXMax = value;
            }
            ApplyRecipeToHardware(hp);
            OnPropertyChanged("GapMax");
        }
    }
    public bool IsTrimEdges
    {
        // TrimEdges is stored as an int, and only 1 reads as on. With no head selected, the lifted
        // comparison null == 1 gives false.
        get => Scanner.IsParameterSupported(StringTableLoader.GetString(14934)) ? (GetSelectedHeadParameters()?.Filtering.TrimEdges == 1) : false;
        set
        {
            var hp = GetSelectedHeadParameters();
            // Unlike the numeric setters, this returns before any hardware call when no head is
            // selected.
            if (hp is null) return;
            int trimEdge = value ? 1 : 0;
            if (trimEdge == hp.Filtering.TrimEdges) return;

            HasChanges = true;
            hp.Filtering.TrimEdges = trimEdge;
            ApplyRecipeToHardware(hp);
            OnPropertyChanged("IsTrimEdges");
        }
    }
    public bool IsNoiseRemovalX
    {
        // NoiseRemoval is a two-bit mask: 1 means X, 2 means Y, 3 means both. X reads as on for 1
        // or 3.
        get => Scanner.IsParameterSupported(StringTableLoader.GetString(14975)) ? ((GetSelectedHeadParameters()?.Filtering.NoiseRemoval == 1) || (GetSelectedHeadParameters()?.Filtering.NoiseRemoval == 3)) : false;
        set
        {
            var hp = GetSelectedHeadParameters();
            if (hp is null) return;
            // Rebuilds the mask from the new X state and the current Y state. For example, with Y
            // on (2), setting X true gives 1 + 2 = 3. Clearing X from 3 gives 0 + 2 = 2.
            int nr = (value ? 1 : 0) + (IsNoiseRemovalY ? 2 : 0);
            if (nr == hp.Filtering.NoiseRemoval) return;

            HasChanges = true;
            hp.Filtering.NoiseRemoval = nr;
            ApplyRecipeToHardware(hp);
            OnPropertyChanged("IsNoiseRemovalX");
        }
    }
    public bool IsNoiseRemovalY
    {
        // Y reads as on for mask values 2 or 3.
        get => Scanner.IsParameterSupported(StringTableLoader.GetString(14873)) ? ((GetSelectedHeadParameters()?.Filtering.NoiseRemoval == 2) || (GetSelectedHeadParameters()?.Filtering.NoiseRemoval == 3)) : false;
        set
        {
            var hp = GetSelectedHeadParameters();
            if (hp is null) return;
            // Keeps the X bit as read from IsNoiseRemovalX and replaces only the Y bit. For
            // example, from 1, turning Y on gives 3.
            int nr = (IsNoiseRemovalX ? 1 : 0) + (value ? 2 : 0);
            if (nr == hp.Filtering.NoiseRemoval) return;

            HasChanges = true;
            hp.Filtering.NoiseRemoval = nr;
            ApplyRecipeToHardware(hp);
            OnPropertyChanged("IsNoiseRemovalY");
        }
    }
    public bool IsClusterDistanceX
    {
        // Same switch rule as IsAverageZ, using clusterDistanceXEnabled while ClusterDistanceX is
        // zero.
        get => Scanner.IsParameterSupported(StringTableLoader.GetString(14907)) ? (Math.Abs(ClusterDistanceX) < double.Epsilon ? clusterDistanceXEnabled : Math.Abs(ClusterDistanceX) > double.Epsilon) : false;
        set
        {
            clusterDistanceXEnabled = value;
            if (!clusterDistanceXEnabled) ClusterDistanceX = default(double);
            OnPropertyChanged("ClusterDistanceX");
        }
    }
    public double ClusterDistanceX
    {
        get => GetSelectedHeadParameters()?.Filtering.ClusteringDistanceX ?? default;
        set
        {
            var hp = GetSelectedHeadParameters();
            if (hp != null)
            {
                if (Math.Abs(value - hp.Filtering.ClusteringDistanceX) < double.Epsilon) return;

                HasChanges = true;
                hp.Filtering.ClusteringDistanceX = value;
            }
            ApplyRecipeToHardware(hp);
            OnPropertyChanged("ClusterDistanceX");
        }
    }
    public bool IsClusterDistanceZ
    {
        // Same switch rule, using clusterDistanceZEnabled while ClusterDistanceZ is zero.
        get => Scanner.IsParameterSupported(StringTableLoader.GetString(15841)) ? (Math.Abs(ClusterDistanceZ) < double.Epsilon ? clusterDistanceZEnabled : Math.Abs(ClusterDistanceZ) > double.Epsilon) : false;
        set
        {
            clusterDistanceZEnabled = value;
            if (!clusterDistanceZEnabled) ClusterDistanceZ = default(double);
            OnPropertyChanged("ClusterDistanceZ");
        }
    }
    public double ClusterDistanceZ
    {
        get => GetSelectedHeadParameters()?.Filtering.ClusteringDistanceZ ?? default;
        set
        {
            var hp = GetSelectedHeadParameters();
            if (hp != null)
            {
                if (Math.Abs(value - hp.Filtering.ClusteringDistanceZ) < double.Epsilon) return;

                HasChanges = true;
                hp.Filtering.ClusteringDistanceZ = value;
            }
            ApplyRecipeToHardware(hp);
            OnPropertyChanged("ClusterDistanceZ");
        }
    }
    public bool IsClusterMinLength
    {
        // Same switch rule, using clusterMinLengthEnabled while ClusterMinLength is zero.
        get => Scanner.IsParameterSupported(StringTableLoader.GetString(15791)) ? (Math.Abs(ClusterMinLength) < double.Epsilon ? clusterMinLengthEnabled : Math.Abs(ClusterMinLength) > double.Epsilon) : false;
        set
        {
            clusterMinLengthEnabled = value;
            if (!clusterMinLengthEnabled) ClusterMinLength = default(double);
            OnPropertyChanged("ClusterMinLength");
        }
    }
    public double ClusterMinLength
    {
        get => GetSelectedHeadParameters()?.Filtering.ClusterMinLength ?? default;
        set
        {
            var hp = GetSelectedHeadParameters();
            if (hp != null)
            {
                if (Math.Abs(value - hp.Filtering.ClusterMinLength) < double.Epsilon) return;

                HasChanges = true;
                hp.Filtering.ClusterMinLength = value;
            }
            ApplyRecipeToHardware(hp);
            OnPropertyChanged("ClusterMinLength");
        }
    }
    /// <summary>
    /// The backing collections are returned directly, so views bound to them see in-place edits.
    /// </summary>
    public ObservableCollection<string> MaterialTypes => materialTypes;
    public ObservableCollection<string> Sensitivities => sensitivities;
    public string SelectedMaterialType
    {
        // A null material in the recipe is shown as "glass".
        get => scannerRecipe.MaterialType ?? "glass";
        set
        {
            scannerRecipe.MaterialType = value;
            // The reload runs after the new material is stored so it sees the new value. The
            // sensitivity list and selection are re-announced along with the material.
            LoadFilterSettings();
            OnPropertyChanged("Sensitivities");
            OnPropertyChanged("SelectedSensitivity");
            OnPropertyChanged("SelectedMaterialType");
        }
    }
    public string SelectedSensitivity
    {
        // A null sensitivity is shown as "Partially Clean (recommended)".
        get => scannerRecipe.Sensitivity ?? "Partially Clean (recommended)";
        set
        {
            scannerRecipe.Sensitivity = value;
            LoadFilterSettings();
            OnPropertyChanged("SelectedSensitivity");
        }
    }
    public double MinThickness
    {
        get => scannerRecipe.MinimumThickness;
        set
        {
            scannerRecipe.MinimumThickness = value;
            // Storing the thickness before LoadFilterSettings lets the reload use it.
            LoadFilterSettings();
            OnPropertyChanged("MinThickness");
        }
    }
    /// <summary>
    /// Customizing is offered only for the material "more". IsSensitivity is its exact inverse.
    /// </summary>
    public bool CanCustomize => SelectedMaterialType == "more";
    public bool IsSensitivity => !CanCustomize;
    /// <summary>
    /// Backed by sensitivityChoice. The setter is private, so only this class can swap the list.
    /// </summary>
    public ObservableCollection<string> SurfaceModes { get => sensitivityChoice; private set => sensitivityChoice = value; }
    public ObservableCollection<string> SortingOrders => sortingOrderOptions;
    public int SelectedSurfaceMode
    {
        // The surface mode is an int read from the head's filtering and is 0 when no head is
        // selected.
        get => GetSelectedHeadParameters()?.Filtering.SurfaceMode ?? default;
        set
        {
            var hp = GetSelectedHeadParameters();
            if (hp != null)
            {
                if (value == hp.Filtering.SurfaceMode) return;

                HasChanges = true;
                hp.Filtering.SurfaceMode = value;
            }
            ApplyRecipeToHardware(hp);
            OnPropertyChanged("SelectedSurfaceMode");
        }
    }
    public string SelectedSortingOrder
    {
        // The stored sorting order is shown by name. GetSortingOrderName receives null when no
        // head is selected.
        get => GetSortingOrderName(GetSelectedHeadParameters()?.SortingOrder);
        set
        {
            var hp = GetSelectedHeadParameters();
            if (hp != null)
            {
                // The comparison is done on names, so any value that maps to the current name is
                // ignored before ParseSortingOrder runs.
                if (value == GetSortingOrderName(hp.SortingOrder))
                    return;

                HasChanges = true;
                hp.SortingOrder = ParseSortingOrder(value);
            }
            ApplyRecipeToHardware(hp);

            // Surface selection is reapplied after the hardware update. It runs even when no head
            // is selected.
            ApplySurfaceSelection();

            OnPropertyChanged("SelectedSortingOrder");
        }
    }
    #endregion

    #region Layer Parameters
    public bool IsLayerParametersVisible
    {
        get
        {
            bool supported = false;
            // If Stage is null, the call is skipped and supported stays false, hiding the layer
            // section.
            AppServices.Stage?.TryGetSupport(StringTableLoader.GetString(15614), out supported);
            return supported;
        }
    }
    public bool IsLayerParameters
    {
        get => GetSelectedHeadParameters()?.Layers.Enabled ?? false;
        set
        {
            var hp = GetSelectedHeadParameters();
            if (hp != null)
            {
                if (value == hp.Layers.Enabled) return;

                hp.Layers.Enabled = value;
                // Layer lists are refilled as soon as Enabled changes and before HasChanges is
                // set, so later reads by index find populated lists.
                FillLayerParameters(hp);
                HasChanges = true;
            }
            ApplyRecipeToHardware(hp);

            OnPropertyChanged("IsLayerParameters");
            OnPropertyChanged("IsLayerParametersVisible");
        }
    }
    public int SelectedLayer
    {
        // SelectedLayer is stored in intensityIndex.
        get => intensityIndex;
        set
        {
            intensityIndex = value;
            OnPropertyChanged("SelectedLayer");
            // Every per-layer property depends on the selected layer, so all of them are
            // re-announced when it changes.
            OnPropertyChanged("RefractiveIndex");
            OnPropertyChanged("MaxThickness");
            OnPropertyChanged(StringTableLoader.GetString(15452));
        }
    }
    public double RefractiveIndex
    {
        get
        {
            var hp = GetSelectedHeadParameters();
            if (hp?.Layers != null)
            {
                // Head lists are indexed with SelectedLayer - 1, so layer 1 maps to list index 0.
                if (hp.Layers.RefractiveIndexes.Count > 0)
                    return hp.Layers.RefractiveIndexes[SelectedLayer - 1];
                // When the head list is empty, it is filled first, and the value is then taken
                // from layerSettings at SelectedLayer.
                FillLayerParameters(hp);
            }

            return layerSettings[SelectedLayer].RefractiveIndex;
        }
        set
        {
            // The entry is read, modified and written back, which keeps the change if
            // layerSettings holds value types. This happens before the head check, so the local
            // copy is updated even when no head is selected.
            var layer = layerSettings[SelectedLayer];
            layer.RefractiveIndex = value;
            layerSettings[SelectedLayer] = layer;

            var hp = GetSelectedHeadParameters();
            if (hp is null) return;
            var tmp = hp.Layers.RefractiveIndexes;
            // This requires the head list to hold at least SelectedLayer entries. For example,
            // with SelectedLayer 2, index 1 is compared and replaced.
            if (Math.Abs(value - tmp[SelectedLayer - 1]) < double.Epsilon) return;

            HasChanges = true;
            tmp[SelectedLayer - 1] = value;
            // The edited list is assigned back to the Layers property, so any logic in its setter
            // runs.
            hp.Layers.RefractiveIndexes = tmp;
            ApplyRecipeToHardware(hp);
            OnPropertyChanged("RefractiveIndex");
        }
    }
    public double MaxThickness
    {
        get
        {
            var hp = GetSelectedHeadParameters();
            if (hp?.Layers != null)
            {
                // Unlike RefractiveIndex, an empty list is not refilled here. The value falls
                // through to layerSettings instead.
                if (hp.Layers.MaxThicknesses.Count > 0)
                    return hp.Layers.MaxThicknesses[SelectedLayer - 1];
            }

            return layerSettings[SelectedLayer].MaxThickness;
        }
        set
        {
            var layer = layerSettings[SelectedLayer];
            layer.MaxThickness = value;
            layerSettings[SelectedLayer] = layer;

            var hp = GetSelectedHeadParameters();
            if (hp is null) return;
            var tmp = hp.Layers.MaxThicknesses;
            if (Math.Abs(value - tmp[SelectedLayer - 1]) < double.Epsilon) return;

            HasChanges = true;
            tmp[SelectedLayer - 1] = value;
            hp.Layers.MaxThicknesses = tmp;
            ApplyRecipeToHardware(hp);
            OnPropertyChanged("MaxThickness");
        }
    }
    /// <summary>
    /// Intensity type names come from headOptions. SelectedIntensityType is an int, presumably a
    /// position in this list.
    /// </summary>
    public ObservableCollection<string> IntensityTypes => headOptions;
    public int SelectedIntensityType
    {
        get
        {
            var hp = GetSelectedHeadParameters();
            if (hp?.Layers != null)
            {
                if (hp.Layers.IntensityTypes.Count > 0)
                    return hp.Layers.IntensityTypes[SelectedLayer - 1];
            }

            return layerSettings[SelectedLayer].IntensityType;
        }
        set
        {
            var layer = layerSettings[SelectedLayer];
            layer.IntensityType = value;
            layerSettings[SelectedLayer] = layer;

            var hp = GetSelectedHeadParameters();
            if (hp is null) return;
            var tmp = hp.Layers.IntensityTypes;
            // Both values are ints, so the epsilon test passes only when they are equal.
            if (Math.Abs(value - tmp[SelectedLayer - 1]) < double.Epsilon) return;

            HasChanges = true;
            tmp[SelectedLayer - 1] = value;
            hp.Layers.IntensityTypes = tmp;
            ApplyRecipeToHardware(hp);
            // The notification is raised under the name "IntensityType".
            OnPropertyChanged("IntensityType");
        }
    }
    #endregion
}
