namespace Ixvotor.Core.Common
{
    /// <summary>
    /// A closed interval [Min, Max] of T.
    /// </summary>
    public interface IRange<T>
    {
        T Min { get; set; }

        T Max { get; set; }

        bool IsInRange(T value);
    }
}
