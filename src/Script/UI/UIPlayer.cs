/*
 * Per-player HUD panel that caches its RectTransform, starts hidden, and then shows an energy
 * gauge and a bump percentage whenever its setters are called.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPlayer : MonoBehaviour
{
    #region Public properties
    public RectTransform RectTransform
    {
        get { return _rect; }
    }
    #endregion Public properties

    #region Serialize variables
    [SerializeField]
    Image _avatar;

    [SerializeField]
    Jauge _energyJauge;

    [SerializeField]
    Text _bumpSensitivityText;
    #endregion Serialize variables

    #region  Local variables
    RectTransform _rect;
    #endregion Local variables

    #region Private Methods

    void Awake()
    {
        _rect = GetComponent<RectTransform>();

        // The panel hides itself as soon as it wakes, so it stays invisible until other code calls
        // SetActive(true); RectTransform returns null until Awake has run.
        gameObject.SetActive(false);
    }
    #endregion Private Methods

    #region Public Methods
    /// <summary>
    /// Sets the jauge percent.
    /// </summary>
    /// <param name="percent">Percent.</param>
    public void SetEnergy(float percent)
    {
        // The value goes to the gauge unchanged, with no range check here.
        _energyJauge.Set(percent);
    }

    /// <summary>
    /// Sets the bump multiplier.
    /// </summary>
    /// <param name="value">Value.</param>
    public void SetBumpMultiplier(int value)
    {
        // The integer is shown as given with a percent sign appended, so 150 displays as "150%".
        _bumpSensitivityText.text = value + "%";
    }
    #endregion Public Methods
}
