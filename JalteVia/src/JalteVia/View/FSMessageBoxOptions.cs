/*
 * Bundles message box settings in public mutable fields; the constructor presets an Ok style,
 * Information severity, the default bitmap, Ok as default button and no special option.
 */
namespace JalteVia.View
{
    public class FSMessageBoxOptions
    {
        public FSMessageBoxStyle Style;
        public FSMessageSeverity Severity;
        public FSMessageBoxBitmap Bitmap;
        public FSMessageBoxDefaultButton Default;
        public FSMessageBoxSpecialOption SpecialOption;
        /// <summary>
        /// The constructor leaves this null, so callers assign an owner themselves.
        /// </summary>
        public System.Windows.Controls.UserControl Owner;
        public FSMessageBoxOptions()
        {
            this.Style = FSMessageBoxStyle.Ok;
            this.Severity = FSMessageSeverity.Information;
            this.Bitmap = FSMessageBoxBitmap.Default;
            this.Default = FSMessageBoxDefaultButton.Ok;
            this.SpecialOption = FSMessageBoxSpecialOption.None;
            this.Owner = null;
        }
    }
}
