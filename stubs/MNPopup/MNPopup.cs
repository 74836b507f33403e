// Stand-in for MNPopup (the mobile native plugin's dialog). Nothing is drawn: Show records the popup
// as the one on screen (Current) and raises Shown, so the host's client console can print it and pick
// one of its actions with Choose, as the player's tap on that button would.
using System;
using System.Collections.Generic;
using System.Linq;

public class MNPopup
{
    private readonly List<KeyValuePair<string, Action>> _actions = new List<KeyValuePair<string, Action>>();

    /// <summary>Stand-in API: raised when a popup is shown.</summary>
    public static event Action<MNPopup> Shown;

    /// <summary>Stand-in API: the popup on screen, or null.</summary>
    public static MNPopup Current { get; private set; }

    public MNPopup(string title, string message)
    {
        Title = title;
        Message = message;
    }

    public string Title { get; }

    public string Message { get; }

    public IEnumerable<string> ActionTitles => _actions.Select(a => a.Key);

    public void AddAction(string title, Action callback) => _actions.Add(new KeyValuePair<string, Action>(title, callback));

    public void Show()
    {
        Current = this;
        Shown?.Invoke(this);
    }

    /// <summary>Stand-in API: closes the popup and runs the action with that title.</summary>
    public void Choose(string actionTitle)
    {
        Action callback = _actions.First(a => a.Key == actionTitle).Value;
        if (Current == this)
            Current = null;
        callback?.Invoke();
    }
}
