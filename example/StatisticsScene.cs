// Scene builder for StatisticsView (loaded additively over the menu): the controller on its canvas, the
// chart button and chart view prefabs, the info icons and a close button.
using System.Collections.Generic;
using Assets.Scripts.R01_data.R01_statisticsView;
using UnityEngine;
using UnityEngine.UI;
using static Build;

/// <summary>
/// Builds the StatisticsView scene from code: a background canvas and a Statistics canvas, a
/// StatisticsViewController on the second wired to its panels and labels, and the prefabs the
/// controller is given (chart button, chart view, data row and info icons).
/// </summary>
public static class StatisticsScene
{
    public static void Create()
    {
        // The background canvas is made first and handed to the controller as BgCanvas, while the
        // controller itself sits on the Statistics canvas.
        var bg = UiNode<Canvas>("Background", null);
        var canvas = UiNode<Canvas>("Statistics", null);
        var c = canvas.transform;
        var controller = canvas.gameObject.AddComponent<StatisticsViewController>();
        controller.BgCanvas = bg;
        controller.ChartButtonsPanel = Ui("ChartButtons", c).GetComponent<RectTransform>();
        controller.ChartViewsPanel = Ui("Charts", c).GetComponent<RectTransform>();
        controller.ChartPanelHeader = Label("Header", c);
        controller.ButtonsPanelLoadingInfo = Label("Loading", c, "Loading...").gameObject;
        // Both info labels are built with their text and then switched off, so the scene opens
        // with neither shown.
        controller.ButtonsPanelLoadingInfo.SetActive(false);
        controller.NoInternetInfo = Label("NoInternet", c, "No internet connection").gameObject;
        controller.NoInternetInfo.SetActive(false);
        // The close button is given the controller and the name of its CloseStatisticsView method.
        Button("Close", c, controller, "CloseStatisticsView");

        var button = Engine.Prefab("ChartButton");
        button.AddComponent<Image>();
        button.AddComponent<Button>();
        var chartButton = button.AddComponent<ChartTypeButton>();
        chartButton.ButtonText = Label("Name", button.transform);
        chartButton.IsNewText = Label("New", button.transform, "New!");
        chartButton.AvailableTextColor = Color.white;
        chartButton.UnAvailableTextColor = Color.grey;
        // The chart button prefab carries its own Image, Button and ChartTypeButton, with the name
        // label and a "New!" label as children, and uses white text when available and grey when
        // not.
        controller.ChartButtonPrefab = Fill(chartButton);

        // A data row prefab, with a title label and a value label under a ChartAdditionalData,
        // becomes the chart view's AdditionalDataPrefab.
        var data = Engine.Prefab("Data");
        data.AddComponent<RectTransform>();
        var additional = data.AddComponent<ChartAdditionalData>();
        additional.DataTitle = Label("Title", data.transform);
        additional.Data = Label("Value", data.transform);

        var view = Engine.Prefab("Chart");
        view.AddComponent<RectTransform>();
        var chartView = view.AddComponent<ChartView>();
        chartView.AdditionalDataPrefab = additional;
        chartView.ChartImage = UiNode<Image>("Image", view.transform);
        // The chart image is sized 800 by 600 and, like the additional data panel below it, starts
        // inactive.
        chartView.ChartImage.rectTransform.sizeDelta = new Vector2(800, 600);
        chartView.ChartImage.gameObject.SetActive(false);
        chartView.AdditionalDataPanel = Ui("Data", view.transform).GetComponent<RectTransform>();
        chartView.AdditionalDataPanel.gameObject.SetActive(false);
        chartView.InfoIcon = Ui("Info", view.transform).GetComponent<RectTransform>();
        // In this array the icons are, in order, loading, no data and error.
        chartView.InfoIconsPrefabs = new List<GameObject>
        {
            Icon("LoadingIcon", "Loading..."), Icon("NoDataIcon", "Not enough data yet"), Icon("ErrorIcon", "Could not load the chart")
        }.ToArray();
        controller.ChartViewPrefab = chartView;
    }

    /// <summary>
    /// Makes an info icon prefab: a RectTransform with one child label, named Text, showing the
    /// given text.
    /// </summary>
    static GameObject Icon(string name, string text)
    {
        var icon = Engine.Prefab(name);
        icon.AddComponent<RectTransform>();
        Label("Text", icon.transform, text);
        return icon;
    }
}
