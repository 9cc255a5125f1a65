using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class UIManager : Singleton<UIManager>
{
    public enum EUIStyle
    {
        Angles,
        List
    };

    #region  SerializeField
    [SerializeField]
    List<UIPlayer> _UIPlayers;
    [SerializeField]
    List<Transform> _angleSlots;
    [SerializeField]
    Transform _downSlotsParent;
    [SerializeField]
    EUIStyle _startingStyle;
    //scale applied to whole UICanvas, keep canvas scaler on ScaleIndependent for perfect result
    [SerializeField, Range(0.3f, 1f)]
    float _UIScale;
    [SerializeField]
    Canvas _UICanvas;
    [SerializeField]
    Animation _freddy;
    #endregion  // SerializeField

    #region Local variables
    private Vector2 _topLeft = new Vector2(0f, 1f);
    private Vector2 _topRight = new Vector2(1f, 1f);
    private Vector2 _bottomLeft = new Vector2(0f, 0f);
    private Vector2 _bottomRight = new Vector2(1f, 0f);

    List<Vector2> _anglesPivots;

    EUIStyle _currentStyle;
    Character[] _activePlayers = new Character[4];

    #endregion  // Local variables

    public override void Awake()
    {
        base.Awake();

        //cache list of pivots for each [cornered ui player slot]
        _anglesPivots = new List<Vector2>();
        _anglesPivots.Add(_topLeft);
        _anglesPivots.Add(_topRight);
        _anglesPivots.Add(_bottomLeft);
        _anglesPivots.Add(_bottomRight);

        //apply our UIScale to our UICanvas for every player UI as well
        _UICanvas.scaleFactor = _UIScale;
    }

    void Start()
    {
        //set the starting style and apply it
        _currentStyle = _startingStyle;
        SetUI(_startingStyle);

        //register OnReset to the GameManager's Reset
        GameManager.Instance.Reset.AddListener(OnReset);
    }

    /// <summary>
    /// OnReset
    /// </summary>
    void OnReset()
    {
        // Rewind, Play, Sample, Stop snaps the animation to its first frame and halts it there, so
        // Freddy shows its starting pose after a reset.
        _freddy.Rewind();
        _freddy.Play();
        _freddy.Sample();
        _freddy.Stop();
    }

    /// <summary>
    /// Adds the U player.
    /// </summary>
    /// <param name="player">Player.</param>
    public void AddUIPlayer(Character player)
    {
        // Binds the player to the first empty slot of four, so slot index picks both the panel and
        // its corner. With all four taken the player gets no panel.
        for (int i = 0; i < 4; i++)
        {
            if (_activePlayers[i] != null)
            {
                continue;
            }

            _activePlayers[i] = player;
            player.BindWithUI(_UIPlayers[i]);
            _UIPlayers[i].gameObject.SetActive(true);
            break;
        }
    }

    /// <summary>
    /// Removes the U player.
    /// </summary>
    /// <param name="player">Player.</param>
    public void RemoveUIPlayer(Character player)
    {
        // Only the first matching slot is freed. A player not found changes nothing.
        for (int i = 0; i < _activePlayers.Length; i++)
        {
            if (_activePlayers[i] == player)
            {
                _activePlayers[i] = null;
                _UIPlayers[i].gameObject.SetActive(false);
                break;
            }
        }
    }

    /// <summary>
    /// Shows the freddy.
    /// </summary>
    /// <param name="color">Color.</param>
    public void ShowFreddy(Color color)
    {
        // Inactive children are not included, so they keep their old color.
        Graphic[] allChildImages = _freddy.GetComponentsInChildren<Graphic>();
        for (int i = 0; i < allChildImages.Length; i++)
        {
            allChildImages[i].color = color;
        }
        _freddy.Play();
    }

    /// <summary>
    /// Sets the ui style. Should be set as starting value in runtime
    /// </summary>
    /// <param name="style">Style.</param>
    public void SetUI(EUIStyle style)
    {
        switch (style)
        {
            case EUIStyle.Angles:
                SetAngleStyle();
                break;
            case EUIStyle.List:
                SetListStyle();
                break;

        }
    }

    /// <summary>
    /// Cycles the style Angle->List->Angle
    /// </summary>
    public void CycleStyle()
    {
        // With two styles, cycling is a plain toggle.
        _currentStyle = _currentStyle == EUIStyle.Angles ? EUIStyle.List : EUIStyle.Angles;
        SetUI(_currentStyle);
    }

    /// <summary>
    /// Sets style = angles, slot each UIplayers to their designed corners
    /// </summary>
    private void SetAngleStyle()
    {
        // _UIPlayers needs at least as many entries as _angleSlots, and _anglesPivots holds four,
        // so a fifth slot would be out of range.
        for (int i = 0; i < _angleSlots.Count; i++)
        {
            Vector2 pivot = _UIPlayers[i].RectTransform.pivot;
            // Pivot goes to the matching corner, e.g. slot 0 gets (0,1), so the panel's top-left
            // sits on the slot.
            pivot.Set(_anglesPivots[i].x, _anglesPivots[i].y);
            _UIPlayers[i].RectTransform.pivot = pivot;

            _UIPlayers[i].transform.SetParent(_angleSlots[i]);
            // SetParent keeps the world position, so the panel is zeroed afterwards to land on the
            // slot origin.
            _UIPlayers[i].RectTransform.localPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// Sets style = list, slot all UIPLayers in the same parent Layout
    /// </summary>
    private void SetListStyle()
    {
        // Pivots set by the angle style are left unchanged here.
        _UIPlayers.ForEach(x => x.transform.SetParent(_downSlotsParent));
    }
}
