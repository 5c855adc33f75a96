/*
 * A parameterless callback signature, so handlers receive no click details.
 */
namespace OblaRa.XYScanner.Model
{
    public delegate void PolygonClicked();
}
