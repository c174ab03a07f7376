/// <summary>
/// None is the last value, not 0.
/// </summary>
public enum ScrollViewMode
{
    Surgery,
    Instrument,
    None
}
