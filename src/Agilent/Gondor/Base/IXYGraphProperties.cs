/*
 * Declares a read-write settings contract for an XY graph (text, legend, automatic colour and
 * symbol modes, axis ranges), plus the legend, line and symbol enums it uses.
 */
namespace Agilent.Gondor.Base
{
    public interface IXYGraphProperties
    {
        string Name { get; set; }
        string Title { get; set; }
        string XAxisLabel { get; set; }
        string YAxisLabel { get; set; }
        AxisType AxisType { get; set; }
        GraphType GraphType { get; set; }
        LedgendPosition LedgendPosition { get; set; }

        bool SymbolTypeAutoMode { get; set; }
        CurveColor FirstAutoColor { get; set; }
        bool XAxisMinAutoScale { get; set; }
        SymbolType FirstAutoSymbol { get; set; }
        bool CurveColorAutoMode { get; set; }
        bool XAxisMaxAutoScale { get; set; }
        bool YAxisMinAutoScale { get; set; }
        bool YAxisMaxAutoScale { get; set; }
        /// <summary>
        /// Each axis bound pairs a double value with an AutoScale flag declared above, and nothing
        /// here enforces that the minimum stays below the maximum.
        /// </summary>
        double XAxisMin { get; set; }
        double XAxisMax { get; set; }
        double YAxisMin { get; set; }
        double YAxisMax { get; set; }
    }

    /// <summary>
    /// Values are implicit, so Right is 0 and is the default.
    /// </summary>
    public enum LedgendPosition
    {
        Right,
        Top,
        Bottom,
        Left,
        InsideTopRight,
        InsideBotRight,
        InsideTopLeft,
        InsideBotLeft
    };

    public enum LineType
    {
        Solid,
        Dash,
        Dot,
        DashDot,
        DashDotDot,
        /// <summary>
        /// None is declared last, so inserting members before it changes its integer value (5 here,
        /// 10 in SymbolType).
        /// </summary>
        None
    }

    public enum SymbolType
    {
        Circle,
        Diamond,
        HDash,
        Plus,
        Square,
        Star,
        Triangle,
        TriangleDown,
        VDash,
        XCross,
        None
    }
}
