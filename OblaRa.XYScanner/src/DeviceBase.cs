/// <summary>
/// The motor controller as ProfileScanner drives it; ScannerLink is the one device and declares
/// these members itself.
/// </summary>
internal interface DeviceBase
{
    bool SetStartRecord();

    bool MoveZAndWait(int position, int destination);

    bool SetRotationMode(bool controlled);

    bool MoveZAxis(int position, int destination);
}
