/*
 * Runs the lobby where up to four players join with button A and mark themselves ready with button
 * B, listening to InputManager events that carry a player number from 1 to 4. Two parallel
 * four-slot lists record which player sits in each slot and which slot is ready, using 0 for
 * empty, and the slot position picks the image, border and color at that same position. Once more
 * than one slot is ready it starts the game through GameManager and hides itself. GameManager's
 * Reset event brings it back with every slot cleared.
 */
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using UnityEngine;

public class UIMainMenu : Singleton<UIMainMenu>
{
    #region Fields
    [SerializeField]
    private GameObject _buttonA;

    [SerializeField]
    private GameObject _buttonB;

    [SerializeField]
    private List<Image> _playerSlots;

    [SerializeField]
    private List<Image> _playerReadyBorder;

    [SerializeField]
    private List<Color> _playerColors;

    [SerializeField]
    private Color _deactivatedColor;

    [SerializeField]
    private Color _readyColor;

    [SerializeField]
    private Color _notReadyColor;

	[SerializeField]
	private Animation _title;

    
    /// <summary>
    /// Slot i holds the joined player's number, or 0 when free; the index into _playerSlots and
    /// _playerColors is the slot, not the player number.
    /// </summary>
    private List<int> _activatedPlayerIndexes = new List<int> { 0, 0, 0, 0 };

    /// <summary>
    /// Slot i holds the player number once that slot is ready, else 0.
    /// </summary>
    private List<int> _readyPlayerIndexes = new List<int> { 0, 0, 0, 0 };

    #endregion

    //--------------------------------------------------------------

    public override void Awake()
    {
        base.Awake();
	}

    public void Start ()
    {
        InputManager.Instance.ButtonA.AddListener(delegate (int i) { this.OnSelect(i); });
        InputManager.Instance.ButtonB.AddListener(delegate (int i) { this.OnReady(i); });
        GameManager.Instance.Reset.AddListener(this.OnReset);
		this._title.Play ();
    }

    private void OnReset()
    {
		// Rewind, Play, Sample and Stop apply the title animation's first frame at once, before it
		// is played again at the end.
		this._title.Rewind ();
		this._title.Play ();
		this._title.Sample ();
		this._title.Stop ();
        // Both lists go back to four zero slots, matching the images reset just below.
        this._activatedPlayerIndexes = new List<int> { 0, 0, 0, 0 };
        this._readyPlayerIndexes = new List<int> { 0, 0, 0, 0 };
        this._playerSlots.ForEach(i => i.color = this._deactivatedColor);
        this._playerReadyBorder.ForEach(i => i.color = this._notReadyColor);
        this.gameObject.SetActive(true);
		this._title.Play ();
    }

    //--------------------------------------------------------------

    private void CheckForLaunch()
    {
        // Counts ready slots, and the launch test runs only on the last pass so it sees the full
        // count. Example: players 1 and 3 ready gives 2, which launches, while a single ready
        // player does not.
        int readyIndex = 0;
        for (int i = 0; i < this._activatedPlayerIndexes.Count; i++)
        {
            if (this._readyPlayerIndexes[i] > 0)
                readyIndex++;
            if (i == this._activatedPlayerIndexes.Count - 1)
            {
                if (readyIndex > 1)
                {
                    GameManager.Instance.LaunchGame();
                    this.gameObject.SetActive(false);
                }
                else
                    return;
            }
        }
    }

    //--------------------------------------------------------------

    private void OnSelect(int index)
    {
        // A player who is already ready cannot leave until they unready with button B.
        foreach (int i in this._readyPlayerIndexes)
            if (i == index) return;

        // If player is activated
        if (GameManager.Instance.PlayerCharacters.Exists(x => x.PlayerIndex == index))
        {
            // Remove character
            GameManager.Instance.RemovePlayer(index);
            // Manage UI
            for (int j = 0; j < this._activatedPlayerIndexes.Count; j++)
            {
                if (this._activatedPlayerIndexes[j] != index) continue;
                this._activatedPlayerIndexes[j] = 0;
                this._playerSlots[j].color = _deactivatedColor;
                // Needs an object at path Audio/UI_Button with an AudioSource; the same sound
                // marks every change in this menu.
                GameObject.Find ("Audio/UI_Button").GetComponent<AudioSource>().Play();
                break;
            }
        }

        // If player is not activated
        else
        {
            // Attribute Color
            for (int i = 0; i < 4; i++)
            {
                // Takes the first free slot, so that slot's color goes to the new player, and with
                // all four slots taken nothing happens. Example: slots [2,0,0,0] and player 4
                // joining puts 4 in slot 1 with the second color.
                if (this._activatedPlayerIndexes[i] > 0) continue;
                // Add character
                GameManager.Instance.AddPlayer(index, this._playerColors[i]);
                // Manage UI
                this._activatedPlayerIndexes[i] = index;
                this._playerSlots[i].color = this._playerColors[i];
                GameObject.Find ("Audio/UI_Button").GetComponent<AudioSource>().Play();
                break;
            }
        }
    }

    //--------------------------------------------------------------

    private void OnReady(int index)
    {
        // If player is not activated
        for (int i = 0; i < _activatedPlayerIndexes.Count; i++)
        {
            // Returns unless the player holds a slot; reaching the last slot without a match means
            // they never joined.
            if (_activatedPlayerIndexes[i] == index)
                break;
            if (i == _activatedPlayerIndexes.Count - 1)
                return;
        }

        // If player is ready
        for (int i = 0; i < this._readyPlayerIndexes.Count; i++)
            if (this._readyPlayerIndexes[i] == index)
            {
                // Pressing B again while ready withdraws readiness and returns without a launch
                // check.
                this._readyPlayerIndexes[i] = 0;
                this._playerReadyBorder[i].color = this._notReadyColor;
                GameObject.Find ("Audio/UI_Button").GetComponent<AudioSource>().Play();
                return;
            }
        
        // Ready the player
        for (int i = 0; i < this._activatedPlayerIndexes.Count; i++)
            if (this._readyPlayerIndexes[i] <= 0 && this._activatedPlayerIndexes[i] == index)
            {
                // Marks the ready slot at the same position as the player's joined slot, then
                // checks whether enough players are ready.
                this._readyPlayerIndexes[i] = index;
                this._playerReadyBorder[i].color = this._readyColor;
                GameObject.Find ("Audio/UI_Button").GetComponent<AudioSource>().Play();
                break;
            }
        
        this.CheckForLaunch();
    }
}
