/*
 * Applies the same per-frame hint logic to a castle. After the ownership check, each hint sprite
 * is shown or hidden by CheckCondition, which handles only the Repair and NoArrow hint types and
 * returns false for any other.
 */
using Quavetro.Game.Buildings;
using Quavetro.Game.Session;
using Quavetro.Game.Settings;
using Quavetro.Game.Storages;
using UnityEngine;

namespace Quavetro.Game.UI.ScenePopupIcons
{
    public class CastlePopupIcons : Engine.Components.ResettableComponent
    {
        [SerializeField]
        private Buildings.CastleBehaviour castleBehaviour;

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

            if (castleBehaviour.Castle == null)
                return;
            
            // Frames where the castle is missing or not on the player's land leave the sprites as
            // they were.
            if (aPlayer == null || !aPlayer.OwnsLand(castleBehaviour.Castle.Land))
                return;



            foreach (var aSpriteHint in spriteHits)
            {
                var aNewActive = CheckCondition(castleBehaviour.Castle, aSpriteHint.Type);
                
                aSpriteHint.Sprite.gameObject.SetActive(aNewActive);
            }

            
            
        }


        private bool CheckCondition(Quavetro.Game.Buildings.Castle castle, HintType type)
        {
            if (Kernel.GameSettings.ShowHints == false)
                return false;


            switch (type)
            {

                case HintType.Repair:
                    // Shown while health is under 90%: 45 of 50 is exactly 0.9 and stays hidden. A
                    // zero HpMax returns false.
                    return castle.HpMax > 0 && (float)castle.Hp/(float)castle.HpMax < 0.9f;                                
                
                case HintType.NoArrow:
                    // Only a castle with a weapon can show NoArrow; it does so when no active
                    // ammunition is returned or its type is None.
                    if (castle.Weapon != null)
                    {
                        var ammo = castle.GetActiveAmmunition();
                        if (ammo == null || ammo.Type == AmmunitionType.None)
                        {
                            return true;
                        }
                    }
                    
                    return false;

            }

            return false;
        }
    }
}
