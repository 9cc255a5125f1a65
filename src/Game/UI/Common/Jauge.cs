/*
 * Sizes a fill image as a gauge. Awake measures the usable width, which is the background width
 * minus the layout group's horizontal padding, and Set turns a 0–100 percent into that fill width.
 */
using UnityEngine.UI;
using UnityEngine;

public class Jauge : MonoBehaviour
{
    #region Fields
    [SerializeField]
    private Image _background;

    [SerializeField]
    public Image _jauge;

    private float _maxWidth;
    #endregion

    #region Methods
    void Awake()
    {
        HorizontalLayoutGroup lg = this.GetComponent<HorizontalLayoutGroup>();
        this._maxWidth = this._background.rectTransform.sizeDelta.x - (lg.padding.right + lg.padding.left);
    }

    public void Set(float percent)
    {
        // Percent becomes a fraction capped at 1, and Lerp also clamps below 0. Example: 50 with a
        // max width of 200 gives a width of 100.
        percent /= 100;
        percent = percent > 1 ? 1 : percent;
        Vector2 size = this._jauge.rectTransform.sizeDelta;
        size.x = Mathf.Lerp(0, this._maxWidth, percent);
        this._jauge.rectTransform.sizeDelta = size;
    }
    #endregion

}
