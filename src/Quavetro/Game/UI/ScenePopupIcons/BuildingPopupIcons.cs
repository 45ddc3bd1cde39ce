/*
 * Shows or hides each configured hint sprite above a building every frame, according to the hint
 * type and the building's current state. Update uses the session taken from the container in
 * Awake. It skips the frame when the building is missing or the player does not own its land.
 * Otherwise it lets CheckCondition decide each sprite's visibility.
 */
using Quavetro.Game.Buildings;
using Quavetro.Game.Session;
using Quavetro.Game.Settings;
using Quavetro.Game.Storages;
using UnityEngine;

namespace Quavetro.Game.UI.ScenePopupIcons
{
    public class BuildingPopupIcons : Engine.Components.ResettableComponent
    {
        [SerializeField]
        private Buildings.BuildingBehaviour buildingBehaviour;

        [SerializeField]
        private Components.HorizontalSpriteLayout horizontalSpriteLayout;



        [SerializeField]
        private SpriteHint[] spriteHits;

        private IGameSession gameSession;
        
        protected override void Awake()
        {
            gameSession = Engine.DContainer.Resolve< IGameSession>();
        }
        
        protected void Update()
        {
            var aPlayer = gameSession.Actors.Player;

            if (buildingBehaviour.Building == null)
                return;
            
            // On a skipped frame the sprites keep whatever visibility they had.
            if (aPlayer == null || !aPlayer.OwnsLand(buildingBehaviour.Building.Land))
                return;



            foreach (var aSpriteHint in spriteHits)
            {
                var aNewActive = CheckCondition(buildingBehaviour.Building, aSpriteHint.Type);
                
                aSpriteHint.Sprite.gameObject.SetActive(aNewActive);
            }

            
            
        }


        private bool CheckCondition(Quavetro.Game.Buildings.Building building, HintType type)
        {
            // With hints turned off in settings, every sprite is hidden.
            if (Kernel.GameSettings.ShowHints == false)
                return false;


            Quavetro.Game.Storages.Cell cell = building.ProductCell;

            switch (type)
            {
                case HintType.Production:

                    if (cell == null)
                        return false;


                    if (building.LevelData == null)
                        return false;

                    float aCellCapacity = building.LevelData.ProductMax;

                    // Shown when the product cell is exactly full, for example 10 items with
                    // ProductMax 10.
                    return cell.ItemCount == aCellCapacity;

                case HintType.Take:
                    if (cell == null)
                        return false;

                    return !cell.IsEmpty && cell.ItemCount > 0;
                case HintType.Repair:
                    // Shown below 90% health: 89/100 gives 0.89 and shows; an HpMax of 0 returns
                    // false before dividing.
                    return building.HpMax >0 && (float)building.Hp/(float)building.HpMax < 0.9f;                                
            }

            return false;
        }
    }
}
