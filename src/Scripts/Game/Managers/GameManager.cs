/*
 * Owns the list of live characters and the match state. During the lobby AddPlayer spawns a
 * character at the spawn point for that player number and RemovePlayer takes it away, both doing
 * nothing once LaunchGame sets IsRunning. Eliminated characters are removed through HasLose, and
 * when one is left it wins: the winner screen shows, and after four seconds Reset fires, remaining
 * characters are destroyed and the lobby opens again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class GameManager : Singleton<GameManager>
{
	#region Fields

	[SerializeField] private List<GameObject>   _characters;
    [SerializeField] private List<Transform>    _spawnPoints;
    [SerializeField] private int                _maxPlayers = 4;

    public UnityEngine.Events.UnityEvent        Reset = new UnityEvent();
    #endregion

    #region Constructor
    #endregion

    #region Methods

    #endregion

    #region Properties

    public List<Character> PlayerCharacters { get; private set; }
    public bool IsRunning   { get; private set; }
    public Transform SpawnParent    {
        get {
            return this._spawnPoints[0].parent;
        }
    }

    #endregion

    public override void Awake()
    {
        base.Awake();
        this.PlayerCharacters = new List<Character>();
    }

    public void LaunchGame()
    {
        this.IsRunning = true;
    }

    void Update()
    {
        if (Input.GetKeyUp(KeyCode.KeypadEnter))
        {
			UIManager.Instance.CycleStyle ();
        }
    }

    public void AddPlayer(int index, Color color)
    {
        if (this.IsRunning)
            return;

        // Player numbers run 1 to 4 and map to spawn points 0 to 3, and every player uses the
        // first character prefab.
        GameObject player_go = Instantiate(this._characters[0], this._spawnPoints[index - 1].position, Quaternion.identity);
        Character character = player_go.GetComponent<Character>();
        character.Set("P" + index, color);
        this.PlayerCharacters.Add(character);
        UIManager.Instance.AddUIPlayer(character);
        character.Init(index);
    }

    public void RemovePlayer(int index)
    {
        if (this.IsRunning)
            return;

        // Find gives null for an unknown number, and then nothing is destroyed.
        Character character = this.PlayerCharacters.Find(x => x.PlayerIndex == index);
        this.PlayerCharacters.Remove(character);
        UIManager.Instance.RemoveUIPlayer(character);
        if (character != null)
            Destroy(character.gameObject);
    }

    public void HasLose(Character character)
    {
        this.PlayerCharacters.Remove(character);
        // Only exactly one survivor triggers a win.
        if (this.PlayerCharacters.Count == 1)
        {
            this.HasWon(this.PlayerCharacters[0]);
        }
    }

    public void HasWon(Character character)
    {
		UIManager.Instance.ShowFreddy (character.Color);
		this.StartCoroutine (this.ReturnToMainMenu(4f));
    }

    private IEnumerator ReturnToMainMenu(float timer)
    {
        yield return new WaitForSeconds(timer);
        this.Reset.Invoke();
        this.PlayerCharacters.ForEach(i => Destroy(i.gameObject));
        this.PlayerCharacters.Clear();
        this.IsRunning = false;
    }
}
