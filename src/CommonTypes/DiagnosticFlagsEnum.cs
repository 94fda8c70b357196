namespace Agilent.CalTest.Common.CommonTypes
{
    /// <summary>
    /// Interactive debug levels
    /// </summary>
    public enum DiagnosticFlagsEnum
    {
        /// <summary>
        /// PauseService compares these values by order, and Low and below count as the quiet
        /// levels.
        /// </summary>
        Off = 0,
        On = 1,
        Low = 2,
        Medium = 3,
        High = 4,
    }
}
