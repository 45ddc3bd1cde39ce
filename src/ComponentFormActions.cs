/*
 * Binds serialized entries, each pairing a Rewired action id with a UnityEvent, to the Rewired
 * player named "Player0". Awake hands that player to every entry. Update then polls each entry
 * every frame and invokes its event on the frame its button goes down.
 */
using System;

using UnityEngine;
using UnityEngine.Events;

using Rewired;

public class ComponentFormActions : MonoBehaviour
{
    private int actionsCount;

    [Serializable]
    public class Action
    {
        public string id;

        [ActionIdProperty(typeof(RewiredActions))]
        [SerializeField]
        private int rewiredButtonID;

        private Player player;

        public UnityEvent evInputAction;

        public void SetPlayer(Player player)
        {
            this.player = player;
        }

        public void CheckPress()
        {
            // GetButtonDown is true only on the first frame of a press, so holding the button
            // fires the event once.
            if (player.GetButtonDown(rewiredButtonID))
            {
                evInputAction.Invoke();
            }
        }
    }

    [SerializeField]
    private Action[] actions = new Action[0];

    private void Awake()
    {
        // The count is fixed here, so Update polls exactly the entries present at Awake.
        actionsCount = actions.Length;

        Player player = ReInput.players.GetPlayer("Player0");
        for (int i = 0; i < actionsCount; i++)
        {
            actions[i].SetPlayer(player);
        }
    }

    private void Update()
    {
        for (int i = 0; i < actionsCount; i++)
        {
            actions[i].CheckPress();
        }
    }
}
