namespace Ixvotor.Core.Common
{
    /// <summary>
    /// The physical quantity that an IxvotorUnit unit measures.
    /// </summary>
    public enum IxvotorUnitCategory
    {
        Voltage,
        Current,
        Resistance,
        Frequency,
        Time
    }
}
