/*
 * Runs the statistics screen. Start reads the current profile id and launches
 * GetAvailableChartsCoroutine. When the device is online, that coroutine first re-uploads profiles
 * if they are marked dirty, then asks the server for the available charts and a default chart,
 * builds one ChartTypeButton per chart and fills the first ChartView. Clicking a button either
 * reuses a cached ChartView of that chart type or starts GetStatisticsChartCoroutine to fetch the
 * chart into a new view. Viewed chart names are added to the user progress, so buttons can mark
 * unseen charts as new.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.InterfaceScripts;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Assets.Scripts.R01_data.R01_statisticsView
{
    public class StatisticsViewController : MonoBehaviour
    {
        /// <summary>
        /// Static handle set in Awake; ChartTypeButton and ChartAdditionalData read
        /// LocalizationLookup through it, so it must be set before their SetValues run.
        /// </summary>
        public static StatisticsViewController instance;

        [Header("Buttons Panel")]
        public RectTransform ChartButtonsPanel;
        public ChartTypeButton ChartButtonPrefab;
        [Header("Chart Views")]
        public RectTransform ChartViewsPanel;
        public Text ChartPanelHeader;
        public List<ChartView> ChartViews;
        public ChartView ChartViewPrefab;

        [Header("Info icons")]
        public GameObject ButtonsPanelLoadingInfo;
        public GameObject NoInternetInfo;
        public Canvas BgCanvas;

        /// <summary>
        /// Maps chart and data names sent by the server to localization indices; a name missing
        /// here makes the indexer throw KeyNotFoundException when a button, header or data row is
        /// localized.
        /// </summary>
        [HideInInspector]
        public Dictionary<string, int> LocalizationLookup = new Dictionary<string, int>
        {
            {"General", 16},
            {"Counting", 17},
            {"NumberLine", 18},
            {"Addition", 19},
            {"Subtraction", 20},
            {"Collected coins", 21},
            {"Points", 22},
            {"Time on game", 23},
            {"Math operation solved", 24},
            {"Levels with stars", 25},
            {"Correct match", 26},
            {"Baseline response time", 27},
            {"Best response time", 28},
            {"Correct answer", 29},
            {"Number of addition operation solved", 30},
            {"Number of subtraction operation solved", 31}
        };

        /// <summary>
        /// Taken once from the first view's image rect and then sent with both the available-charts
        /// request and each single-chart request.
        /// </summary>
        private float _chartImageWidth;
        private float _chartImageHeight;
        private int _profileId;
        private void Awake()
        {
            // A second instance destroys itself and returns before touching any canvas.
            if (instance == null)
            {
                instance = this;
            }
            else if (instance != this)
            {
                Destroy(gameObject);
                return;
            }

            BgCanvas.worldCamera = Camera.main;
            GetComponent<Canvas>().worldCamera = Camera.main;
        }

        private void Start()
        {
            // Replaced here, so any list assigned in the Inspector is dropped before views are
            // added.
            ChartViews = new List<ChartView>();
            _profileId = GameManager.instance.currentProfil.profilId;
            StartCoroutine("GetAvailableChartsCoroutine");
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                CloseStatisticsView();
            }
        }

        private IEnumerator GetAvailableChartsCoroutine()
        {
            // When offline, only the no-internet info is shown: no view or button is created, and
            // the stored image width and height stay 0.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                NoInternetInfo.SetActive(true);
                yield break;
            }

            // The first view starts as a loading placeholder under the type "Analytics" and is
            // renamed to the default chart's name once the response arrives.
            ChartView newChartView = Instantiate(ChartViewPrefab, ChartViewsPanel);
            ChartViews.Add(newChartView);
            newChartView.ChartType = "Analytics";
            newChartView.ChartState = Enums.ChartState.Loading;

            ButtonsPanelLoadingInfo.SetActive(true);

            _chartImageWidth = newChartView.ChartImage.rectTransform.rect.width;
            _chartImageHeight = newChartView.ChartImage.rectTransform.rect.height;
            
            // Dirty profiles are posted before charts are requested. If that upload fails, the
            // placeholder shows the error state, the flag stays set and nothing else loads.
            if (ProfilManager.ProfilesDirty)
            {
                UnityWebRequest profilesRequest = KalkuliloServer.GetPostProfilesRequest(ProfilManager.ReadAllProfiles().ToList());

                yield return profilesRequest.SendWebRequest();

                if (!profilesRequest.isNetworkError && !profilesRequest.isHttpError)
                {
                    ProfilManager.ProfilesDirty = false;
                }
                else
                {
                    ButtonsPanelLoadingInfo.SetActive(false);
                    newChartView.ChartState = Enums.ChartState.ErrorLoading;
                    yield break;
                }
            }

            UnityWebRequest request = KalkuliloServer.GetGetAvailableChartsRequest(_profileId, _chartImageWidth, _chartImageHeight);
            yield return request.SendWebRequest();

            ButtonsPanelLoadingInfo.SetActive(false);

            if (!request.isNetworkError && !request.isHttpError)
            {
                AvailableChartsResponse responseData = JsonUtility.FromJson<AvailableChartsResponse>(request.downloadHandler.text);

                // The default chart is marked as seen before the buttons are built, so its button
                // never shows the "new" badge.
                if (!GameManager.instance.currentUserProgress.seenCharts.Contains(responseData.DefaultChart.ChartName))
                {
                    GameManager.instance.currentUserProgress.seenCharts.Add(responseData.DefaultChart.ChartName);
                }

                SetAvailableChartsButtons(responseData.AvailableCharts);

                // Renaming the placeholder lets SelectChart find it in ChartViews, so clicking the
                // default chart's button does not fetch it again.
                newChartView.ChartType = responseData.DefaultChart.ChartName;
                SetChartValues(responseData.DefaultChart, newChartView);
            }
            else
            {
                newChartView.ChartState = Enums.ChartState.ErrorLoading;
            }

            // Only an HTTP error, not a network error, sets the profiles dirty again, so the next
            // visit re-uploads them first.
            if (request.isHttpError)
            {
                ProfilManager.ProfilesDirty = true;
            }
        }

        private void SetAvailableChartsButtons(AvailableChartDTO[] availableCharts)
        {
            foreach (var chartDTO in availableCharts)
            {
                ChartTypeButton newButton = Instantiate(ChartButtonPrefab, ChartButtonsPanel);
                bool isNew = !GameManager.instance.currentUserProgress.seenCharts.Contains(chartDTO.ChartName);
                newButton.SetValues(chartDTO.ChartName, chartDTO.IsAvailable, isNew);

                // newButton is a new local in each iteration, so each listener captures its own
                // button and its own ChartName.
                newButton.GetComponent<Button>().onClick.AddListener(() =>
                 {
                     SelectChart(newButton.ChartName);
                     SetActiveButton(newButton.ChartName);
                 });
            }
        }

        private void SetActiveButton(string chartName)
        {
            // Searches the whole scene instead of keeping a list; every button but the clicked one
            // gets the available sprite.
            var buttons = FindObjectsOfType<ChartTypeButton>();

            for (int i = 0; i < buttons.Length; i++)
            {
                if (buttons[i].ChartName == chartName)
                {
                    buttons[i].Select();
                }
                else
                {
                    buttons[i].Deselect();
                }
            }
        }

        private void SelectChart(string chartType)
        {
            // Views are cached by ChartType, so a view made earlier for this type is shown again
            // instead of being fetched again, even if it ended in the error state.
            ChartView chosenView = ChartViews.FirstOrDefault(v => v.ChartType == chartType);

            if (chosenView != null)
            {
                SetActiveChart(chosenView);
            }
            else
            {
                StartCoroutine(GetStatisticsChartCoroutine(chartType));
            }
        }

        private void SetActiveChart(ChartView selectedChart)
        {
            // deactivate every chart, activate the chosen one
            for (int i = 0; i < ChartViews.Count; i++)
            {
                ChartViews[i].gameObject.SetActive(false);
            }

            ChartPanelHeader.Localize(LocalizationLookup[selectedChart.ChartType]);

            selectedChart.gameObject.SetActive(true);

            if (!GameManager.instance.currentUserProgress.seenCharts.Contains(selectedChart.ChartType))
            {
                GameManager.instance.currentUserProgress.seenCharts.Add(selectedChart.ChartType);
            }
        }

        private void SetChartValues(StatisticChartResponse chartResponse, ChartView chartView)
        {
            ChartPanelHeader.Localize(LocalizationLookup[chartResponse.ChartName]);

            SetActiveChart(chartView);

            // Only NotEnoughData skips decoding; any other response code is treated as carrying a
            // Base64 image.
            if (chartResponse.ChartResponseCode != ResponseCode.NotEnoughData)
            {
                // 800x600 is only the starting size: LoadImage resizes the texture to the decoded
                // image, and the sprite rect then uses the texture's real width and height.
                Texture2D texture = new Texture2D(800, 600, TextureFormat.RGBA32, false);
                byte[] imageBytes = Convert.FromBase64String(chartResponse.Chart);
                texture.LoadImage(imageBytes);
                Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));

                chartView.SetValues(chartResponse.ChartName, sprite, chartResponse.ChartTitle, chartResponse.AdditionalData.ToDictionary());
                chartView.ChartState = Enums.ChartState.Loaded;
            }
            else
            {
                chartView.ChartState = Enums.ChartState.NoData;
            }
        }

        private IEnumerator GetStatisticsChartCoroutine(string chartType)
        {
            // When offline, this returns without creating a view and without showing any message.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                yield break;
            }

            UnityWebRequest request = KalkuliloServer.GetGetStatisticsChartRequest(_profileId, chartType, _chartImageWidth, _chartImageHeight);

            // The view is added to ChartViews and shown in the Loading state before the request is
            // sent, so a second click during the download finds it and does not start another
            // request.
            ChartView newChartView = Instantiate(ChartViewPrefab, ChartViewsPanel);
            ChartViews.Add(newChartView);
            newChartView.ChartType = chartType;
            newChartView.ChartState = Enums.ChartState.Loading;
            SetActiveChart(newChartView);
            yield return request.SendWebRequest();

            if (!request.isNetworkError && !request.isHttpError)
            {
                StatisticChartResponse responseData = JsonUtility.FromJson<StatisticChartResponse>(request.downloadHandler.text);
                SetChartValues(responseData, newChartView);
            }
            else
            {
                newChartView.ChartState = Enums.ChartState.ErrorLoading;
            }
        }

        public void CloseStatisticsView()
        {
            // Unloads this scene by name; pressing Escape in Update does the same.
            SceneManager.UnloadSceneAsync("StatisticsView");
        }
    }
}
