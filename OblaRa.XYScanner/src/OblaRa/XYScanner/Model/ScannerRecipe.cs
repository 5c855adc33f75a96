/*
 * Holds the settings of one scanner recipe and moves them to and from a file on disk. Load reads a
 * recipe through FromFile into a separate instance, then copies each setting into this one, so the
 * object keeps its identity while its values change. Save writes the current values back with
 * ToFile. SetOpenWithType and GetOpenWithType convert OpenWithType to and from its description
 * text. DoesRecipeExits lists the recipe folder into an internal collection and asks the user
 * through MessageService whether a proposed recipe name may be used.
 */
using JalteVia.View;
using NLog;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using static JalteVia.Model.Utils;

namespace OblaRa.XYScanner.Model
{
    /// <summary>
    /// Load restores a property added here only if that property is also copied there.
    /// </summary>
    public class ScannerRecipe : JsonBase<ScannerRecipe>
    {
        /// <summary>
        /// Used only in the catch block of Load, to record failed reads at Debug level.
        /// </summary>
        private readonly Logger dmj = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Starts true, so a new recipe has stitching on until it is set or loaded otherwise.
        /// </summary>
        private bool dmk = true;

        /// <summary>
        /// Cleared and rebuilt on each DoesRecipeExits call. It holds the names of the recipe files
        /// found, without their extensions.
        /// </summary>
        private readonly ObservableCollection<RecipeSelectViewModel.RecipeFileItem> dml = new ObservableCollection<RecipeSelectViewModel.RecipeFileItem>();

        /// <summary>
        /// The same watcher instance is reconfigured on each DoesRecipeExits call and is not
        /// recreated.
        /// </summary>
        private readonly FileSystemWatcher dmm = new FileSystemWatcher();

        private bool dmn;

        private OpenWithType dmo;

        private string dmp;

        private string dmq;

        private bool dmr;

        private bool dms;

        private bool dmt;

        private double dmu;

        private double dmv;

        private string dmw;

        private bool dmx;

        private string dmy;

        private string dmz;

        private bool dna;

        private double dnb;

        private string dnc;

        private string dnd;

        private double dne;

        public ScannerRecipe()
        {
        }

        public bool IsStitchingEnabled
        {
            get { return dmk; }
            set { dmk = value; }
        }

        public bool isUnloadSampleSelected
        {
            get { return dmn; }
            set { dmn = value; }
        }

        public OpenWithType OpenWithType
        {
            get { return dmo; }
            set { dmo = value; }
        }

        public string OblaRaMapMinidoc
        {
            get { return dmp; }
            set { dmp = value; }
        }

        public string OblaRaMapResultsCSVFolder
        {
            get { return dmq; }
            set { dmq = value; }
        }

        public bool OblaRaMapSubstitute
        {
            get { return dmr; }
            set { dmr = value; }
        }

        public bool OblaRaMapMinidocEnabled
        {
            get { return dms; }
            set { dms = value; }
        }

        public bool OblaRaMapResultsCSVEnabled
        {
            get { return dmt; }
            set { dmt = value; }
        }

        public double xOffsetForSingleSweep
        {
            get { return dmu; }
            set { dmu = value; }
        }

        public double RotateAfterMeasurement
        {
            get { return dmv; }
            set { dmv = value; }
        }

        public string SelectedNextRecipe
        {
            get { return dmw; }
            set { dmw = value; }
        }

        public bool IsStartNextMeasurementSelected
        {
            get { return dmx; }
            set { dmx = value; }
        }

        public string UnloadSamplePosition
        {
            get { return dmy; }
            set { dmy = value; }
        }

        public string NameForNextMeasurement
        {
            get { return dmz; }
            set { dmz = value; }
        }

        public bool IsMatlabEnabled
        {
            get { return dna; }
            set { dna = value; }
        }

        public double CustomSweepWidth
        {
            get { return dnb; }
            set { dnb = value; }
        }

        public string MaterialType
        {
            get { return dnc; }
            set { dnc = value; }
        }

        public string Sensitivity
        {
            get { return dnd; }
            set { dnd = value; }
        }

        public double MinimumThickness
        {
            get { return dne; }
            set { dne = value; }
        }

        /// <summary>
        /// A null fileName returns false straight away and changes no property, not even
        /// OpenWithType.
        /// </summary>
        public bool Load(string fileName)
        {
            if (fileName == null)
            {
                return false;
            }

            try
            {
                // Replaces whatever extension the name had: for example, foo.txt is read as foo
                // with the extension from the string table.
                fileName = Path.ChangeExtension(fileName, StringTableLoader.GetString(51976));

                // Reads into a separate instance, so a recipe that can't be read leaves this
                // object's settings unchanged, except OpenWithType, which is reset to None.
                ScannerRecipe loadedRecipe = FromFile(fileName);
                if (loadedRecipe == null)
                {
                    this.OpenWithType = OpenWithType.None;
                    return false;
                }

                this.OpenWithType = loadedRecipe.OpenWithType;

                OblaRaMapMinidoc = loadedRecipe.OblaRaMapMinidoc;

                // A null or empty folder in the file is replaced with a default path from the
                // string table. Every other setting is copied as stored.
                OblaRaMapResultsCSVFolder =
                    !string.IsNullOrEmpty(loadedRecipe.OblaRaMapResultsCSVFolder)
                        ? loadedRecipe.OblaRaMapResultsCSVFolder
                        : StringTableLoader.GetString(52000);
                OblaRaMapSubstitute = loadedRecipe.OblaRaMapSubstitute;
                OblaRaMapResultsCSVEnabled = loadedRecipe.OblaRaMapResultsCSVEnabled;
                isUnloadSampleSelected = loadedRecipe.isUnloadSampleSelected;
                OblaRaMapMinidocEnabled = loadedRecipe.OblaRaMapMinidocEnabled;
                xOffsetForSingleSweep = loadedRecipe.xOffsetForSingleSweep;
                IsStitchingEnabled = loadedRecipe.IsStitchingEnabled;
                RotateAfterMeasurement = loadedRecipe.RotateAfterMeasurement;
                SelectedNextRecipe = loadedRecipe.SelectedNextRecipe;
                IsStartNextMeasurementSelected = loadedRecipe.IsStartNextMeasurementSelected;
                UnloadSamplePosition = loadedRecipe.UnloadSamplePosition;
                NameForNextMeasurement = loadedRecipe.NameForNextMeasurement;
                IsMatlabEnabled = loadedRecipe.IsMatlabEnabled;
                CustomSweepWidth = loadedRecipe.CustomSweepWidth;
                MaterialType = loadedRecipe.MaterialType;
                Sensitivity = loadedRecipe.Sensitivity;
                MinimumThickness = loadedRecipe.MinimumThickness;
                return true;
            }
            catch (Exception ex)
            {
                // Any exception from the path change, the read or the copy is logged with its
                // message and stack trace and becomes a false return. Properties copied before the
                // throw keep their new values.
                dmj.Debug(
                    StringTableLoader.GetString(51970) +
                    fileName + StringTableLoader.GetString(52014) + ex.Message + StringTableLoader.GetString(52003) + ex.StackTrace);
                this.OpenWithType = OpenWithType.None;
                return false;
            }
        }

        public void Save(string fileName)
        {
            // The extension is replaced the same way as in Load. Exceptions from ToFile are not
            // caught here and reach the caller.
            ToFile(this, Path.ChangeExtension(fileName, StringTableLoader.GetString(51913)));
        }

        /// <summary>
        /// Returns true only when typeString exactly equals, with case-sensitive ordinal
        /// comparison, the description of some OpenWithType value. Any other input, null included,
        /// sets OpenWithType to None and returns false.
        /// </summary>
        public bool SetOpenWithType(string typeString)
        {
            switch (typeString)
            {
                case null:
                    OpenWithType = OpenWithType.None;
                    return false;
                
                default:

                    // Values are tried in enum order, and the first one whose description matches
                    // wins.
                    foreach (OpenWithType type in Enum.GetValues(typeof(OpenWithType)))
                    {
                        if (type.GetDescription() != typeString) continue;
                        
                        OpenWithType = type;
                        return true;
                    }
                    this.OpenWithType = OpenWithType.None;
                    break;
            }
            return false;
        }

        /// <summary>
        /// Returns true when the caller should not use recipeName: either it starts with the
        /// reserved prefix, or a recipe of that name (ignoring case) exists and the user answers No to
        /// overwriting it. Returns false when no file matches or the user agrees to overwrite.
        /// </summary>
        public bool DoesRecipeExits(string recipeName)
        {
            // Stays false when the folder has no file matching the pattern, because the loop below
            // then never runs.
            bool result = false;

            dml.Clear();
            try
            {
                // If the settings folder can't be assigned, the exception is swallowed and the
                // watcher keeps its previous Path, which the directory listing below then reads.
                dmm.Path = AppServices.Settings.RecipeFolder;
            }
            catch (Exception)
            {
            }

            dmm.NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.LastAccess |
                               NotifyFilters.FileName | NotifyFilters.DirectoryName;
            dmm.Filter = StringTableLoader.GetString(51907);
            dmm.EnableRaisingEvents = true;

            // Sorting by name keeps the collection in alphabetical order. The same pattern string
            // also serves as the watcher filter.
            FileInfo[] files = (new DirectoryInfo(dmm.Path)).GetFiles(StringTableLoader.GetString(51907))
                .OrderBy(e => e.Name).ToArray();

            for (int i = 0; i < files.Length; i++)
            {
                var e = files[i];
                dml.Add(new RecipeSelectViewModel.RecipeFileItem
                {
                    Name = Path.GetFileNameWithoutExtension(e.Name)
                });
            }


            foreach (RecipeSelectViewModel.RecipeFileItem e in dml)
            {
                // The prefix test ignores case using current-culture rules, while the name match
                // below is case-insensitive ordinal equality, so "Recipe" and "recipe" are treated
                // as the same recipe.
                if (recipeName.StartsWith(StringTableLoader.GetString(51909), StringComparison.CurrentCultureIgnoreCase))
                {
                    // A name with the reserved prefix is rejected after a warning, whether or not
                    // a recipe of that name exists.
                    MessageService.Show(StringTableLoader.GetString(51921),
                        "",
                        new FSMessageBoxOptions
                        {
                            Severity = FSMessageSeverity.Warning
                        });
                    result = true;
                    break;
                }

                if (!recipeName.Equals(e.Name, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                // For example, with files Alpha and beta listed, recipeName BETA matches beta here
                // and the question is shown. The dialog preselects No, and the loop stops after
                // the first match, so at most one question is asked per call.
                result = MessageService.Show(
                    StringTableLoader.GetString(51859) +
                    recipeName + StringTableLoader.GetString(51883),
                    "",
                    new FSMessageBoxOptions
                    {
                        Style = FSMessageBoxStyle.YesNo,
                        Severity = FSMessageSeverity.Question,
                        Default = FSMessageBoxDefaultButton.No
                    }) == FSMessageBoxResult.No;
                break;
            }

            return result;
        }

        public string GetOpenWithType()
        {
            // Returns the same description text that SetOpenWithType matches against. Passing this
            // result back to SetOpenWithType therefore restores the same value whenever no earlier
            // enum value shares that description.
            return OpenWithType.GetDescription();
        }
    }
}
