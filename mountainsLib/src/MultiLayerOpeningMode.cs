/*
 * Ways to open multi-layer files, split by the FIRST and LAST aliases into a V1 range of 0 to 2
 * and a V2 range of 3 to 8; ML_USE_DEFAULT, at -1, lies in neither.
 */
namespace mountainsLib
{
    public enum MultiLayerOpeningMode
    {
        ML_LOAD_ALL_LAYERS = 1,
        ML_LOAD_ALL_LAYERS_AS_INDIVIDUAL = 4,
        ML_LOAD_ALL_LAYERS_AS_MULTILAYER = 3,
        ML_LOAD_ALL_TOPOGRAPHY_LAYERS = 7,
        ML_LOAD_FIRST_TOPO_LAYER = 0,
        ML_LOAD_LAYER_N = 6,
        ML_LOAD_LAYER_WITH_SELECTIONBOX = 5,
        ML_LOAD_LAYERS_WITH_FUSIONBOX = 8,
        ML_LOADING_METHODS_V1_FIRST = 0,
        ML_LOADING_METHODS_V1_LAST = 2,
        ML_LOADING_METHODS_V2_FIRST = 3,
        ML_LOADING_METHODS_V2_LAST = 8,
        ML_SELECT_LAYERS = 2,
        ML_USE_DEFAULT = -1
    }
}
