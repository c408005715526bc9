/*
 * Fills one title/value row of a chart's extra data, turning the title into a localization index
 * through the controller's lookup and showing the value as plain text.
 */
using Assets.Scripts.InterfaceScripts;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.R01_data.R01_statisticsView
{
    public class ChartAdditionalData : MonoBehaviour
    {
        public Text DataTitle;
        public Text Data;

        public void SetValues(string title, string data)
        {
            DataTitle.Localize(StatisticsViewController.instance.LocalizationLookup[title]);
            Data.text = data;
        }
    }
}
