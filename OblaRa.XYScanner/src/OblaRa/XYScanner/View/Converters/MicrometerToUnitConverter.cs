using OblaRa.Pilot.Recipe;

namespace OblaRa.XYScanner.View.Converters
{
    /// <summary>
    /// Converts micrometres, the unit of the scanner and the recipes, into the units shown: coarse
    /// (mm, or inch when GlobalSettings.ImperialUnits is set) and fine (µm, or mil). The setting is
    /// read on each call, so a change of units applies at once.
    /// </summary>
    public class MicrometerToUnitConverter
    {
        private static bool Imperial => AppServices.Settings.ImperialUnits;

        /// <summary>
        /// Micrometres in one coarse unit: 1000 per mm, 25400 per inch.
        /// </summary>
        public double CoarseUnitScale => Imperial ? 25400.0 : 1000.0;

        /// <summary>
        /// Micrometres in one fine unit: 1 per µm, 25.4 per mil.
        /// </summary>
        private static double FineUnitScale => Imperial ? 25.4 : 1.0;

        public double ScaleToCoarse(double micrometers)
        {
            return micrometers / CoarseUnitScale;
        }

        /// <summary>
        /// Heights take the same coarse scale as lengths.
        /// </summary>
        public double ScaleToCoarseUnits(double micrometers)
        {
            return ScaleToCoarse(micrometers);
        }

        public double ScaleFromCoarse(double value)
        {
            return value * CoarseUnitScale;
        }

        public double ScaleToFine(double micrometers)
        {
            return micrometers / FineUnitScale;
        }

        public double ScaleFromFine(double value)
        {
            return value * FineUnitScale;
        }

        /// <summary>
        /// Symbol of the coarse unit.
        /// </summary>
        public string GetUnitSymbol()
        {
            return Imperial ? "in" : "mm";
        }

        /// <summary>
        /// Label of the fine unit.
        /// </summary>
        public string GetUnitLabel()
        {
            return Imperial ? "mil" : "µm";
        }

        /// <summary>
        /// Converts the four sides of the area in place.
        /// </summary>
        public void ConvertRectToCoarse(RectArea area)
        {
            area.Left = ScaleToCoarse(area.Left);
            area.Right = ScaleToCoarse(area.Right);
            area.Top = ScaleToCoarse(area.Top);
            area.Bottom = ScaleToCoarse(area.Bottom);
        }

        /// <summary>
        /// Converts the four sides of the area in place.
        /// </summary>
        public void ConvertRectToFine(RectArea area)
        {
            area.Left = ScaleToFine(area.Left);
            area.Right = ScaleToFine(area.Right);
            area.Top = ScaleToFine(area.Top);
            area.Bottom = ScaleToFine(area.Bottom);
        }
    }
}
