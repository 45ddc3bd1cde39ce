/*
 * Keeps an in-memory log of typed game actions and notifies subscribers as each one is added. The
 * log can be filtered by type or cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class RawActionStatistic
{
    public const string StartSession = "StartSession";
    public const string StopSession = "StopSession";

    public const string GetHit = "GetHit";
    public const string Hit = "Hit";
    public const string Die = "Die";

    public struct Action
    {
        public string Type;
        public object Initiator;
        public object Object;
        public object RawData;
    }

    public EventHandler<Action> OnActionAdded = (s, e) => { };

    public List<Action> Actions { get; set; } = new List<Action>(); 

    public RawActionStatistic()
    {
    }

    public void AddAction(Action action)
    {
        Actions.Add(action);

        // Handlers receive the action's Object as the sender, not its Initiator.
        OnActionAdded(action.Object, action);
    }

    public void AddAction(object initiator, string type, object obj = null, object rawData = null)
    {
        // Cloneable raw data is stored as its Clone, so later changes by the caller do not reach
        // the stored entry.
        object vRawData = rawData is ICloneable ? ((ICloneable) rawData).Clone() : rawData;

        AddAction(new Action
        {
            Type = type,
            Initiator = initiator,
            Object = obj,
            RawData = vRawData
        });
    }

    public void Clear()
    {
        Actions.Clear();
    }

    public IEnumerable<Action> Get(string type)
    {
        // Matching ignores case. The query is lazy, so it reflects the list as it is when
        // enumerated.
        return Actions.Where(x => string.Equals(x.Type, type, StringComparison.InvariantCultureIgnoreCase));
    }
}
