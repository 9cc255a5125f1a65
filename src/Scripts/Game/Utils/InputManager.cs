/*
 * Each frame, for each of four button kinds, polls input buttons named after the enum member plus
 * _P1 to _P4 and invokes the matching event with that player number. Listeners such as the lobby
 * and the characters subscribe and filter by number.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class InputManager : Singleton<InputManager>
{
    #region Fields
    private enum EButton
    {
        Fire1,
        Fire2,
        Fire3,
        Fire4,
        ButtonA,
        ButtonB,
        ButtonX,
        ButtonY
    }
    #endregion

    #region Methods
    public override void Awake()
    {
        base.Awake();
        this.Fire1 = new IntEvent();
        this.Fire2 = new IntEvent();
        this.ButtonA = new IntEvent();
        this.ButtonB = new IntEvent();
    }

    private void Update()
    {
        this.GetButtonForAll(EButton.Fire1, this.Fire1);
        this.GetButtonForAll(EButton.Fire2, this.Fire2);
        this.GetButtonForAll(EButton.ButtonA, this.ButtonA);
        this.GetButtonForAll(EButton.ButtonB, this.ButtonB);
    }

    private void GetButtonForAll(EButton button, IntEvent callback)
    {
        // Example: Fire1 on the third controller reads Fire1_P3 and invokes Fire1 with 3.
        for (int i = 1; i < 5; i++)
        {
            if (Input.GetButtonDown(button.ToString() + "_P" + i))
                callback.Invoke(i);
        }
    }

    private void OnDestroy()
    {
        this.Fire1.RemoveAllListeners();
        this.Fire2.RemoveAllListeners();
        this.ButtonA.RemoveAllListeners();
        this.ButtonB.RemoveAllListeners();
    }
    #endregion

    #region Events
    public IntEvent Fire1;
    public IntEvent Fire2;
    public IntEvent ButtonA;
    public IntEvent ButtonB;

    /// <summary>
    /// A concrete subclass gives Unity a non-generic type it can serialize in place of
    /// UnityEvent&lt;int&gt;.
    /// </summary>
    [Serializable]
    public class IntEvent : UnityEvent<int> { }
    #endregion
}
