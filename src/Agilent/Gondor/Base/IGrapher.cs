namespace Agilent.Gondor.Base
{
	public enum GraphType {XYGraph};
	/// <summary>
	/// Default leaves the choice of curve color to the grapher.
	/// </summary>
	public enum CurveColor   {Blue, Orange, Green, Purple, Cyan, Brown, Gray, Olive, Violet, Black, Default};

	/// <summary>
	/// Graphs are identified by the graph properties object passed in.
	/// </summary>
	public interface IGrapher
	{
		/// <summary>Gets the properties that are unique to the module's hosted graphs.</summary>
		/// <returns>An 'IHostedGraphProperties' object</returns>
		IGraphHostProperites GetGraphHostProperties();

		/// <returns>An 'XYGraphProperties' object filled with the default graphing properties.</returns>
		IXYGraphProperties GetGraphProperties();

		/// <returns>An 'XYCurveProperties' object filled with the default curve graphing properties.</returns>
		IXYCurveProperties GetCurveProperties();
    
    /// <summary>Sets the properties that are unique to the module's hosted graphs.</summary>
    /// <param name="graphHostProperties">An 'IHostedGraphProperties' object</param>
    void SetGraphHostProperties(IGraphHostProperites graphHostProperties);

    /// <param name="graphProperties">An 'XYGraphProperties' filled with the properties settings of the graph that is being plotted on going to be plotted on.</param>
    /// <param name="curveProperties">An 'XYCurveProperties' filled with the properties settings of the curve that is going to be plotted on.</param>
		void PlotCurveOnGraph(IXYGraphProperties graphProperties, IXYCurveProperties curveProperties);

		/// <summary>Add an x-y point to the figure</summary>
		/// <param name="graphProperties">An instance of the XYGraphProperties class that is filled with the properties settings of the graph that is being plotted on.</param>
		/// <param name="curveProperties">An instance of the XYCurveProperties class that is filled with the properties settings of the curve that is being plotted on.</param>
		/// <param name="xData">The x datum to plot</param>
		/// <param name="yData">The y datum to plot</param>
		/// <param name="yDataLimitViolation">true - the y datum has violated its limits, false - the datum has not vioated the limits</param>
        void AddPointToCurve(IXYGraphProperties graphProperties, IXYCurveProperties curveProperties, double xData, double yData);
		/// <summary>
		/// The limit violation flag lets a point be drawn with YDataLimitViolationColor.
		/// </summary>
		void AddPointToCurve(IXYGraphProperties graphProperties, IXYCurveProperties curveProperties, double xData, double yData, bool yDataLimitViolation);

		/// <summary>Save the requested currently plotted figures to jpeg files</summary>
		/// <param name="graphProperties">An instance of the XYGraphProperties class that is filled with the properties settings of the graph that is being saved.</param>
        /// <param name="AddHyperlinkToLog">Whether this method should go ahead and add the hyperlink to the HTML to log to tmlogger or if the caller will do this.</param>
		void SaveGraphToFile(IXYGraphProperties graphProperties, bool AddHyperlinkToLog);
		/// <summary>
		/// When the flag is false, the caller adds the log hyperlink for each saved graph.
		/// </summary>
		void SaveAllGraphsToFiles(bool AddHyperlinkToLog);

		/// <summary>Close the requested currently open figures</summary>
		/// <param name="graphProperties">An instance of the XYGraphProperties class that is filled with the properties settings of the graph that is being closed (the first graph that an object with AssociatedGraphTag is found).</param>
		void CloseGraph(IXYGraphProperties graphProperties);
		/// <summary>
		/// This closes every graph currently open.
		/// </summary>
		void CloseAllGraphs();

	}

	public interface IGraphHostProperites
	{
    	/// <summary>
    	/// These values set the grid layout of hosted graphs on a page.
    	/// </summary>
    	int GraphRowsPerPage {get; set;}
		int GraphColumnsPerPage {get; set;}
	}

	/// XYCurveProperties
	public interface IXYCurveProperties
	{
		string Label {get; set;}
		System.Drawing.Color Color {get; set;}
		SymbolType SymbolType {get; set;}
		LineType LineType {get; set;}
		/// <summary>
		/// XData and YData are paired by index, and YDataLimitViolations lines up with them.
		/// </summary>
		double[] XData {get; set;}
		double[] YData {get; set;}
		bool[] YDataLimitViolations {get; set;}
		System.Drawing.Color YDataLimitViolationColor {get; set;}
	}

	public enum AxisType {Linear, Log};
}
