/*
 * Shows the session player's money in a child TextMeshPro label. UniRx polls Money each frame and
 * rewrites the text only when the value changes. The subscription is tied to the GameObject's
 * lifetime.
 */
using UnityEngine;
using TMPro;

using Quavetro.Game.Actors;
using Quavetro.Game.Session;

using Engine;
using UniRx;

public class ComponentGoldValue : MonoBehaviour
{
    private Actor mActor;

    public int Money
    {
        get
        {
            // Reads 0 when no player actor was resolved and after OnDestroy clears it.
            return (mActor != null) ? mActor.Money : 0;
        }
    }

    private void Awake()
    {
        mActor = DContainer.Resolve<IGameSession>().Actors.Player;
        var textmesh = this.GetComponentInChildren<TextMeshProUGUI>();
        this.gameObject.ObserveEveryValueChanged(_ => Money)
                .Subscribe(val => { textmesh.text = val.ToString(); })
                .AddTo(this.gameObject);
    }

    private void OnEnable()
    {
        // Resolving again on enable picks up whichever player the session holds at that moment.
        mActor = DContainer.Resolve<IGameSession>().Actors.Player;
    }

    private void OnDestroy()
    {
        mActor = null;
    }
}
