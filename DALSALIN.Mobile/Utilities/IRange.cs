/*
 * Generic start-end range that tests whether it includes a value or another range.
 */
namespace DALSALIN.Mobile.Utilities
{
    public interface IRange<T>
    {
        T Start { get; }
        T End { get; }
        bool Includes(T value);
        bool Includes(IRange<T> range);
    }
}
