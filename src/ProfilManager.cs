/*
 * Keeps the list of player profiles, shows it as panels in the menu, and stores it as one JSON
 * array in a file under the persistent data path. Awake sets the file path and the id counter,
 * then loads every saved profile into a ProfilPanel and reselects the one whose id was stored
 * last. Adding, selecting and deleting all go through the shared allProfiles list. SaveAllProfiles
 * rewrites the whole file from that list after each change. PlayerPrefs holds the last selected
 * id, the highest id ever issued and the dirty flag across sessions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class ProfilManager : MonoBehaviour
{
	/// <summary>
	/// Single live instance; ProfilPanel reaches the icons and SelectProfile through it.
	/// </summary>
	public static ProfilManager instance;
	public GameObject profilPanelPrefab;

	public RectTransform profilListRT;

	public GameObject MainProfilPanel;

	public Animator MainProfilBackground;

	public Button AddProfileBtn;

	public Button DeleteProfileBtn;

	[HideInInspector]
	public ProfilPanel currentProfil;

	public ProfilPanel selectedProfil;

	/// <summary>
	/// One panel per loaded or created profile, in creation order; the file is written in this same
	/// order.
	/// </summary>
	private List<ProfilPanel> allProfiles = new List<ProfilPanel>();

	/// <summary>
	/// Becomes true only once a load has found at least one profile, so an empty load is tried
	/// again on the next ReadProfiles.
	/// </summary>
	private bool profilesReaded;

	[Header("Selected profil")]
	public Color normalProfilColor;

	public Color selectedProfilColor;

	public Image currentProfilImage;

	public Text currentProfilText;

	public Sprite manIcon;

	public Sprite womanIcon;

	[Header("Add profil")]
	public GameObject addPanel;

	public InputField newProfilName;

	public Text noProfilNameText;

	public Color profilNameTextColor;

	public Image manButton;

	public Image womanButton;

	private Enums.Gender selectedGender;

	public DateTime birthDate;

	public float profilPanelHeight = 110f;

	/// <summary>
	/// Highest id ever handed out, persisted under "maxProfilId"; it only grows, so ids of deleted
	/// profiles are not reused.
	/// </summary>
	private int maxProfilId;

	public DatePicker datePicker;

	[Header("Delete profil")]
	public GameObject deletePanel;

	public ProfilPanel profilOnDeletePanel;

	/// <summary>
	/// Static because ReadAllProfiles is static; it is set in Awake.
	/// </summary>
	private static string path;

	/// <summary>
	/// Kept in PlayerPrefs as 1 or 0, so the flag survives restarts; a missing key reads as false.
	/// </summary>
	public static bool ProfilesDirty
	{
		get
		{
			return PlayerPrefs.GetInt("ProfilesDirty", 0) == 1;
		}
		set
		{
			PlayerPrefs.SetInt("ProfilesDirty", value ? 1 : 0);
		}
	}

	private void Awake()
	{
		// A second copy destroys itself and returns before touching the path or loading profiles,
		// so the list is never built twice.
		if (instance)
		{
			if (instance != this)
			{
				UnityEngine.Object.Destroy(base.gameObject);
				return;
			}
		}
		else
		{
			instance = this;
		}
		path = Application.persistentDataPath + "/profiles.txt";
		maxProfilId = PlayerPrefs.GetInt("maxProfilId", 0);
		ReadProfiles();
	}

	private void ReadProfiles()
	{
		if (!profilesReaded)
		{
			profilesReaded = LoadAllProfiles();
		}
		// The stored id defaults to -1 when nothing was saved, which FindCurrentProfil turns into
		// no current profile.
		int lastProfilId = PlayerPrefs.GetInt("lastProfileId", -1);
		currentProfil = FindCurrentProfil(lastProfilId);
		if (currentProfil)
		{
			currentProfil.SelectProfil();
		}
	}

	/// <summary>
	/// Free builds with no current profile get a profile with id 1 named "free", dated today, which
	/// is saved and selected at once. Premium and Developer builds with no current profile open the
	/// profile panel instead.
	/// </summary>
	public void StartIndividual()
	{
		if (BuildManager.instance.configuration.buildType == Enums.BuildType.Free && currentProfil == null)
		{
			// Raises the counter to at least 1 so a later AddProfile starts at id 2 and never
			// repeats the id of the free profile.
			maxProfilId = Mathf.Max(maxProfilId, 1);
			PlayerPrefs.SetInt("maxProfilId", maxProfilId);
			CreateGUIProfil(new Profil(1, "free", DateTime.Now.Day, DateTime.Now.Month, DateTime.Now.Year, Enums.Gender.male));
			SaveAllProfiles();
			// CreateGUIProfil appends, so the last element is the panel just made.
			currentProfil = allProfiles[allProfiles.Count - 1];
			SelectProfile(currentProfil);
			ProfilesDirty = true;
		}
		if (BuildManager.instance.configuration.buildType == Enums.BuildType.Free)
		{
			GameManager.instance.LoadPlayerData();
		}
		if (BuildManager.instance.configuration.buildType == Enums.BuildType.Premium && currentProfil == null)
		{
			ShowProfilePanel();
		}
		if (BuildManager.instance.configuration.buildType == Enums.BuildType.Developer && currentProfil == null)
		{
			ShowProfilePanel();
		}
	}

	/// <summary>
	/// Linear search on profilId; returns null when the id is negative or no panel matches.
	/// </summary>
	private ProfilPanel FindCurrentProfil(int lastProfilId)
	{
		if (lastProfilId < 0)
		{
			return null;
		}
		foreach (ProfilPanel profilPanel in allProfiles)
		{
			if (profilPanel.profil.profilId == lastProfilId)
			{
				return profilPanel;
			}
		}
		return null;
	}

	private bool LoadAllProfiles()
	{
		GetAllProfilesGUI();
		if (allProfiles != null && allProfiles.Count > 0)
		{
			return true;
		}
		return false;
	}

	public void ShowProfilePanel()
	{
		MainProfilBackground.gameObject.SetActive(true);
		MainProfilBackground.SetTrigger("show");
		ProfilListSetSize();
		SetDeleteButtons();
		// With no profiles at all, the add form opens after a 1 second delay.
		if (allProfiles.Count == 0)
		{
			Invoke("ShowAddProfilePanel", 1f);
		}
	}

	public void HideProfilPanel()
	{
		// The panel stays open until some profile is selected.
		if (!(selectedProfil == null))
		{
			MainProfilBackground.SetTrigger("hide");
			// Deactivation waits 1 second so the "hide" animation can play first.
			Invoke("DeactivateMainProfilePanel", 1f);
		}
	}

	private void DeactivateMainProfilePanel()
	{
		MainProfilBackground.gameObject.SetActive(false);
	}

	/// <summary>
	/// Spawns the panel under the list container and registers it in allProfiles; it does not save
	/// to the file.
	/// </summary>
	private void CreateGUIProfil(Profil p)
	{
		GameObject panelObject = UnityEngine.Object.Instantiate(profilPanelPrefab, profilListRT);
		ProfilPanel profilPanel = panelObject.GetComponent<ProfilPanel>();
		profilPanel.SetProfil(p);
		allProfiles.Add(profilPanel);
	}

	/// <summary>
	/// Updates the header, hands the profile to GameManager and stores its id so the next Awake
	/// selects it again. Only female shows womanIcon; male and unknown show manIcon.
	/// </summary>
	internal void SelectProfile(ProfilPanel pp)
	{
		selectedProfil = pp;
		currentProfilImage.sprite = ((pp.profil.gender != Enums.Gender.female) ? manIcon : womanIcon);
		currentProfilText.text = pp.profil.name;
		GameManager.instance.SetCurrentProfil(pp.profil);
		PlayerPrefs.SetInt("lastProfileId", selectedProfil.profil.profilId);
		MainMenuController.instance.UpdatePlayerData();
	}

	/// <summary>
	/// Height is rows times (panel height plus spacing) plus top and bottom padding, with at least
	/// 2 rows. For example, 3 profiles, height 110, spacing 10 and padding 5 and 5 give 3*120+10 =
	/// 370; 0 or 1 profile gives 2*120+10 = 250.
	/// </summary>
	internal void ProfilListSetSize()
	{
		int count = allProfiles.Count;
		VerticalLayoutGroup layout = profilListRT.GetComponent<VerticalLayoutGroup>();
		float rowHeight = profilPanelHeight + layout.spacing;
		if (count < 2)
		{
			count = 2;
		}
		profilListRT.sizeDelta = new Vector2(profilListRT.sizeDelta.x, count * rowHeight + layout.padding.top + layout.padding.bottom);
	}

	internal void SetDeleteButtons()
	{
		// Deleting needs a selection and at least two profiles, so the last profile can never be
		// deleted.
		if (selectedProfil == null || allProfiles.Count < 2)
		{
			DeleteProfileBtn.interactable = false;
		}
		else
		{
			DeleteProfileBtn.interactable = true;
		}
	}

	public void ShowAddProfilePanel()
	{
		// Passing 0 resets the gender to unknown and both buttons to the normal color.
		SelectGender(0);
		newProfilName.text = string.Empty;
		addPanel.SetActive(true);
	}

	public void HideAddProfilePanel()
	{
		addPanel.SetActive(false);
	}

	/// <summary>
	/// Checks the gender first, then the name; each failure only flashes a hint and returns. On
	/// success the id is the counter plus one (counter 3 gives id 4), and the counter is saved
	/// before the profile is created.
	/// </summary>
	public void AddProfile()
	{
		if (selectedGender == Enums.Gender.unknown)
		{
			AnimateNoGenderImage();
		}
		else if (newProfilName.text == string.Empty)
		{
			AniamteNoNameImage();
		}
		else
		{
			birthDate = datePicker.GetDate();
			maxProfilId++;
			PlayerPrefs.SetInt("maxProfilId", maxProfilId);
			CreateGUIProfil(new Profil(maxProfilId, newProfilName.text, birthDate.Day, birthDate.Month, birthDate.Year, selectedGender));
			HideAddProfilePanel();
			ProfilesDirty = true;
			SaveAllProfiles();
			ProfilListSetSize();
			// The new panel is the last in the list, so it becomes the selected profile.
			SelectProfile(allProfiles[allProfiles.Count - 1]);
			SetDeleteButtons();
			if (Flags.Check(Flag.CheckPlayedLiveFree))
			{
				GameManager.instance.UnlockShipByEvent(2);
				// A counter of 1 means this is the first profile ever created on this device.
				if (maxProfilId == 1)
				{
					GameManager.instance.GetUserProgress();
				}
			}
			MainMenuController.instance.OpenSettings();
			MainMenuController.instance.CloseProfilPanel();
		}
	}

	/// <summary>
	/// 1 selects male and 2 selects female; any other value means unknown.
	/// </summary>
	public void SelectGender(int _gender)
	{
		if (_gender == 1)
		{
			selectedGender = Enums.Gender.male;
			manButton.color = selectedProfilColor;
			womanButton.color = normalProfilColor;
		}
		else if (_gender == 2)
		{
			selectedGender = Enums.Gender.female;
			manButton.color = normalProfilColor;
			womanButton.color = selectedProfilColor;
		}
		else
		{
			selectedGender = Enums.Gender.unknown;
			manButton.color = normalProfilColor;
			womanButton.color = normalProfilColor;
		}
	}

	public void AnimateNoGenderImage()
	{
		// Stopping by name first restarts the flash instead of running two copies at once.
		StopCoroutine("AniamateGenderImage");
		StartCoroutine("AniamateGenderImage");
	}

	public void AniamteNoNameImage()
	{
		StopCoroutine("AniamateNameImage");
		StartCoroutine("AniamateNameImage");
	}

	/// <summary>
	/// Four 0.3 second phases fade the buttons white to red to white to red to white, about 1.2 s
	/// in all. Lerp clamps its factor above 1, so each phase ends on its exact end color.
	/// </summary>
	private IEnumerator AniamateGenderImage()
	{
		Debug.Log("Starting Infestation!");
		float ElapsedTime = 0f;
		float TotalTime = 0.3f;
		Color start = Color.white;
		Color end = Color.red;
		while (ElapsedTime < TotalTime)
		{
			ElapsedTime += Time.deltaTime;
			Color lerp = Color.Lerp(start, end, ElapsedTime / TotalTime);
			manButton.color = lerp;
			womanButton.color = lerp;
			yield return null;
		}
		ElapsedTime = 0f;
		while (ElapsedTime < TotalTime)
		{
			ElapsedTime += Time.deltaTime;
			Color lerp = Color.Lerp(end, start, ElapsedTime / TotalTime);
			manButton.color = lerp;
			womanButton.color = lerp;
			yield return null;
		}
		ElapsedTime = 0f;
		while (ElapsedTime < TotalTime)
		{
			ElapsedTime += Time.deltaTime;
			Color lerp = Color.Lerp(start, end, ElapsedTime / TotalTime);
			manButton.color = lerp;
			womanButton.color = lerp;
			yield return null;
		}
		ElapsedTime = 0f;
		while (ElapsedTime < TotalTime)
		{
			ElapsedTime += Time.deltaTime;
			Color lerp = Color.Lerp(end, start, ElapsedTime / TotalTime);
			manButton.color = lerp;
			womanButton.color = lerp;
			yield return null;
		}
	}

	/// <summary>
	/// Same four-phase flash as the gender hint, but on the hint text and starting from
	/// profilNameTextColor.
	/// </summary>
	private IEnumerator AniamateNameImage()
	{
		float ElapsedTime = 0f;
		float TotalTime = 0.3f;
		Color start = profilNameTextColor;
		Color end = Color.red;
		while (ElapsedTime < TotalTime)
		{
			ElapsedTime += Time.deltaTime;
			noProfilNameText.color = Color.Lerp(start, end, ElapsedTime / TotalTime);
			yield return null;
		}
		ElapsedTime = 0f;
		while (ElapsedTime < TotalTime)
		{
			ElapsedTime += Time.deltaTime;
			noProfilNameText.color = Color.Lerp(end, start, ElapsedTime / TotalTime);
			yield return null;
		}
		ElapsedTime = 0f;
		while (ElapsedTime < TotalTime)
		{
			ElapsedTime += Time.deltaTime;
			noProfilNameText.color = Color.Lerp(start, end, ElapsedTime / TotalTime);
			yield return null;
		}
		ElapsedTime = 0f;
		while (ElapsedTime < TotalTime)
		{
			ElapsedTime += Time.deltaTime;
			noProfilNameText.color = Color.Lerp(end, start, ElapsedTime / TotalTime);
			yield return null;
		}
	}

	public void ShowDeletePanel()
	{
		// Opens only with a selection and more than one profile, which DeleteProfil relies on when
		// it selects allProfiles[0].
		if (!(selectedProfil == null) && allProfiles.Count > 1)
		{
			deletePanel.SetActive(true);
			profilOnDeletePanel.SetProfil(selectedProfil.profil);
		}
	}

	public void DeleteProfil()
	{
		// The profile data is kept before removal so its name and id can locate the progress file
		// to delete.
		Profil deleted = selectedProfil.profil;
		allProfiles.Remove(selectedProfil);
		UnityEngine.Object.Destroy(selectedProfil.gameObject);
		// The first remaining profile becomes selected.
		allProfiles[0].SelectProfil();
		UserProgressFilesManager.DeleteProfilFile(deleted.name, deleted.profilId);
		SaveAllProfiles();
		HideDeletePanel();
		ProfilListSetSize();
	}

	public void HideDeletePanel()
	{
		SetDeleteButtons();
		deletePanel.SetActive(false);
	}

	/// <summary>
	/// Returns an empty array when the file is missing or empty, so callers never receive null from
	/// these paths.
	/// </summary>
	public static Profil[] ReadAllProfiles()
	{
		if (!File.Exists(path))
		{
			return new Profil[0];
		}
		StreamReader streamReader = new StreamReader(path);
		string json = streamReader.ReadToEnd();
		if (json == string.Empty)
		{
			streamReader.Close();
			return new Profil[0];
		}
		streamReader.Close();
		return JsonHelper.GetJsonArray<Profil>(json);
	}

	public void GetAllProfilesGUI()
	{
		Profil[] profiles = ReadAllProfiles();
		for (int i = 0; i < profiles.Length; i++)
		{
			CreateGUIProfil(profiles[i]);
		}
	}

	public void SaveAllProfiles()
	{
		Debug.Log("SaveAllProfiles");
		// Creating the file first is not needed for writing; StreamWriter with append false
		// truncates and overwrites it.
		if (!File.Exists(path))
		{
			FileStream fileStream = File.Create(path);
			fileStream.Close();
		}
		StreamWriter streamWriter = new StreamWriter(path, append: false);
		Profil[] profiles = new Profil[allProfiles.Count];
		for (int i = 0; i < allProfiles.Count; i++)
		{
			profiles[i] = allProfiles[i].profil;
		}
		string json = JsonHelper.ArrayToJson(profiles);
		streamWriter.Write(json);
		streamWriter.Close();
	}
}
