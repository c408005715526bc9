/*
 * Shows one profile in the list: its name and an icon taken from the ProfilManager instance, and
 * hands itself to ProfilManager when chosen.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProfilPanel : MonoBehaviour
{
	public Image backgroundImage;

	public Text profilNameText;

	public Image profileImage;

	public Profil profil;

	public void SetProfil(Profil _profil)
	{
		profil = _profil;
		profilNameText.text = profil.name;
		// Any gender other than male, unknown included, shows womanIcon.
		if (profil.gender == Enums.Gender.male)
		{
			profileImage.sprite = ProfilManager.instance.manIcon;
		}
		else
		{
			profileImage.sprite = ProfilManager.instance.womanIcon;
		}
	}

	public void SelectProfil()
	{
		ProfilManager.instance.SelectProfile(this);
	}
}
