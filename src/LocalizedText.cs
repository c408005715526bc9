/*
 * Fills the sibling Text component from the localization record for the stored id, on Awake and
 * whenever LocalizationId is set from code.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class LocalizedText : MonoBehaviour
{
    public bool SetFromCode;


    [SerializeField]
    int _localizationId;
    public int LocalizationId
    {
        get
        {
            return _localizationId;
        }
        set
        {
            _localizationId = value;
            SetValues();
        }
    }


    Text _text;
    void Awake()
    {
        _text = GetComponent<Text>();

        SetValues();
    }

    public void SetValues()
    {
        var record = LocalizationManager.instance.GetText(LocalizationId);
        // An unknown id throws here, before the component is even looked up.
        if (record == null)
            throw new System.Exception($"Error getting a localization text for {gameObject.name} object. Localization text id: {LocalizationId}");

        // Reassigns _text, so the setter also works if it runs before Awake.
        if (!gameObject.TryGetComponent(out _text)) {
            return;
        }
        // A null font or a size of 0 or less keeps what the Text already has.
        if (record.Font != null)
            _text.font = record.Font;
        if (record.FontSize > 0)
            _text.fontSize = record.FontSize;
        _text.text = record.Text;
    }
}
