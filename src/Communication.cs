/*
 * Serializable response wrappers: SimpleResponse carries one result value, and
 * StatisticChartResponse carries a chart with its name, title, response code and extra strings.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

[Serializable]
public class SimpleResponse<T>
{
    public T Result;

    public SimpleResponse(T value)
    {
        this.Result = value;
    }
}

[Serializable]
public class StatisticChartResponse
{
    public ResponseCode ChartResponseCode;
    public string Chart;
    public string ChartName;
    public string ChartTitle;
    public DictionaryStringsDTO AdditionalData;
}
