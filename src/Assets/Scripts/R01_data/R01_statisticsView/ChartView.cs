/*
 * One chart page in the statistics view. Setting ChartState switches what is shown. Loaded hides
 * the info icon and shows the chart image and the extra-data panel. Loading, NoData and
 * ErrorLoading each swap the info icon's child for the prefab at index 0, 1 or 2 of
 * InfoIconsPrefabs. SetValues assigns the chart sprite and adds one ChartAdditionalData row per
 * dictionary entry.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.R01_data.R01_statisticsView
{
    public class ChartView : MonoBehaviour
    {
        [HideInInspector] public string ChartType;
        private Enums.ChartState _chartState;
        public RectTransform InfoIcon;
        public GameObject[] InfoIconsPrefabs;
        public Image ChartImage;
        public ChartAdditionalData AdditionalDataPrefab;
        public RectTransform AdditionalDataPanel;
        public Dictionary<string, string> AdditionalData;

        /// <summary>
        /// The setter re-applies visuals on every assignment, even of the same state, so each
        /// non-Loaded assignment instantiates a fresh icon.
        /// </summary>
        public Enums.ChartState ChartState
        {
            get => _chartState;
            set
            {
                _chartState = value;
                SetInfoIcon(_chartState);
            }
        }

        public void SetValues(string chartType, Sprite chartSprite, string chartTitle, Dictionary<string, string> additionalData)
        {
            ChartType = chartType;
            ChartImage.sprite = chartSprite;
            AdditionalData = additionalData;

            // Rows are added without clearing earlier ones. ElementAt(i) on Keys and on Values
            // walks the same dictionary order, so each key stays paired with its own value.
            for (int i = 0; i < AdditionalData.Count; i++)
            {
                var adata = Instantiate(AdditionalDataPrefab, AdditionalDataPanel);
                adata.SetValues(additionalData.Keys.ElementAt(i), additionalData.Values.ElementAt(i));
            }
        }

        private void SetInfoIcon(Enums.ChartState chartState)
        {
            if (chartState == Enums.ChartState.Loaded)
            {
                InfoIcon.gameObject.SetActive(false);
                ChartImage.gameObject.SetActive(true);
                AdditionalDataPanel.gameObject.SetActive(true);
            }

            if (chartState == Enums.ChartState.Loading)
            {
                SetInfoIcon(InfoIconsPrefabs[0]);
            }

            if (chartState == Enums.ChartState.NoData)
            {
                SetInfoIcon(InfoIconsPrefabs[1]);
            }

            if (chartState == Enums.ChartState.ErrorLoading)
            {
                SetInfoIcon(InfoIconsPrefabs[2]);
            }
        }

        private void SetInfoIcon(GameObject infoIconPrefab)
        {
            InfoIcon.gameObject.SetActive(true);

            // Only the first child is removed, and Destroy takes effect at the end of the frame,
            // so the old and new icons both exist until then.
            if (InfoIcon.transform.childCount > 0)
            {
                Destroy(InfoIcon.transform.GetChild(0).gameObject);
            }

            Instantiate(infoIconPrefab, InfoIcon);
        }
    }
}
