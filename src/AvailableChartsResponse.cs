/*
 * Holds chart availability flags and a default chart as serializable fields.
 */
using System;

[Serializable]
public class AvailableChartsResponse
{
    public AvailableChartDTO[] AvailableCharts;
    public StatisticChartResponse DefaultChart;
}
