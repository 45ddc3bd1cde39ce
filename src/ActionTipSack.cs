/*
 * Shows controller hints for a sack cell and runs the matching actions. When the selection
 * changes, the base class passes the selected object to GetContext, which rebuilds the hint list
 * from the cell's item type and redraws the label. Every frame the component also polls Equip, to
 * use the selected cell, and ShowStats, to show or hide the characteristics panel. Awake resolves
 * the input manager and game session that PerformAction depends on.
 */
using Quavetro.Game.Input;
using Quavetro.Game.Items;
using Quavetro.Game.Session;
using Quavetro.Game.Settings;
using Quavetro.Game.UI;
using Quavetro.Game.UI.Hero;
using Quavetro.Game.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Engine;
using Engine.UI;

public class ActionTipSack : BaseActionTip
{
    private CellView cellComponent;
    private InputManager input;
    private IGameSession gameSession;
    private CharacteristicsView panelCharacteristics;
    
    protected override void GetContext(GameObject arg)
    {
        cellComponent = arg.GetComponent<CellView>();
        // The base class calls this only when the selected object changes. A selection without a
        // CellView gives null here, which leaves only the stats and close hints.
        UpdateContext(cellComponent);
    }
    
    protected override void Update()
    {
        base.Update();
        // The base update runs first, so a cell selected in this frame is already stored before
        // Equip is checked.
        PerformAction();
    }

    private void Awake()
    {
        input = DContainer.Resolve<InputManager>();
        gameSession = DContainer.Resolve<IGameSession>();
        panelCharacteristics = GetComponentInChildren<CharacteristicsView>();
    }


    private void UpdateContext(CellView cell)
    {
        actionTips.Clear();
        if (cell)
        {
            // Item hints appear only for cells that carry a CellFilterSack; any other cell gets
            // only the stats and close hints.
            var cellFilter = cell.GetComponent<CellFilterSack>();
            if(cellFilter != null)
            {
                if (cell.Item != null)
                {
                    if (cell.Item.Type == ItemType.Food ||
                        cell.Item.Type == ItemType.Potion ||
                        cell.Item.Type == ItemType.Ammunition)
                    {
                        actionTips.Add(new ActionTip(131, "{TAKE}"));
                    }

                    // Food, Potion and Ammunition give TAKE, while Armor and Weapon give EQUIP.
                    // Both use the same button id, and other item types get no action hint.
                    if (cell.Item.Type == ItemType.Armor ||
                        cell.Item.Type == ItemType.Weapon)
                    {
                        actionTips.Add(new ActionTip(131, "{EQUIP}"));
                    }
                }
            }
        }

        // These two are appended after any item hint, so the label always reads action, stats,
        // close.
        actionTips.Add(new ActionTip(132, "{ShowStats}"));
        actionTips.Add(new ActionTip(68, "{ButtonClose}"));
        GenerateTip();
    }

    private void PerformAction()
    {
        if (input.GetButtonDown(RewiredActions.Equip))
        {
            if (cellComponent == null)
            {
                return;
            }

            if (cellComponent.Item == null)
            {
                return;
            }

            // The Equip button runs for any non-empty selected cell, whether the hint said TAKE or
            // EQUIP. It does not check for CellFilterSack.
            Filter(cellComponent);
        }

        if (input.GetButtonDown(RewiredActions.ShowStats))
        {
            panelCharacteristics.ShowCharacteristics(true);
        }

        // The press shows the panel and the release hides it, so the stats stay visible only while
        // the button is held.
        if (input.GetButtonUp(RewiredActions.ShowStats))
        {
            panelCharacteristics.ShowCharacteristics(false);
        }
    }

    private void Filter(CellView cellComponent)
    {
        Debug.Log("ActionTipSack");
        gameSession.Actors.Player.UseCell(cellComponent.Cell);
    }

    private void OnEnable()
    {
        // Enabling the component resets the label to the stats and close hints. cellComponent
        // keeps its previous value.
        UpdateContext(null);
    }

}
