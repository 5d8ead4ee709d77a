namespace Toggling.Experiments
{
    public interface IRandom
    {
        /// <summary>
        /// A number from 0 up to, not including, maxValue.
        /// </summary>
        int Next(int maxValue);
    }
}
