/*
 * Drives one chart-selection button. SetValues sets its label, text color, sprite, interactivity
 * and "new" badge from the chart's availability. Select and Deselect then swap between the
 * selected and available sprites when the controller changes the active chart.
 */
using Assets.Scripts.InterfaceScripts;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.R01_data.R01_statisticsView
{
    public class ChartTypeButton : MonoBehaviour
    {
        public Sprite AvailableImage;
        public Sprite SelectedImage;
        public Sprite UnavailableImage;
        public Color AvailableTextColor;
        public Color UnAvailableTextColor;
        public Text ButtonText;
        public Text IsNewText;
        [HideInInspector]
        public string ChartName;
        private bool _isAvailable;
        private bool _isNew;

        public void SetValues(string chartName, bool isAvailable, bool isNew)
        {
            ChartName = chartName;
            _isAvailable = isAvailable;
            // A chart counts as new only when it is also available, so an unavailable button never
            // shows the badge.
            _isNew = _isAvailable && isNew;
            ButtonText.Localize(StatisticsViewController.instance.LocalizationLookup[ChartName]);
            ButtonText.color = _isAvailable ? AvailableTextColor : UnAvailableTextColor;
            gameObject.name = chartName;
            GetComponent<Image>().sprite = _isAvailable ? AvailableImage : UnavailableImage;
            GetComponent<Button>().interactable = _isAvailable;
            IsNewText.gameObject.SetActive(_isNew);
        }

        public void Select()
        {
            GetComponent<Image>().sprite = SelectedImage;
        }

        public void Deselect()
        {
            GetComponent<Image>().sprite = AvailableImage;
        }
    }
}
