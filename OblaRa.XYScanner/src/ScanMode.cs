/// <summary>
/// What an automatic Z run aims at; ScannerLink.Initialize takes it for its autofocus run.
/// </summary>
internal enum ScanMode
{
    Surface,
    ZMotor,
    RangeMotor,
    MediumSpeed,
    _200um,
    _285um
}
