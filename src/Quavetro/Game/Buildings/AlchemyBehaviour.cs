/*
 * Supplies the alchemy workshop of the current land's building group, or null without a session or
 * group.
 */
namespace Quavetro.Game.Buildings
{
    public class AlchemyBehaviour : WorkshopBehaviour
    {
        public AlchemyBehaviour() { }

        protected override Workshop GetWorkshop()
        {
            BuildingGroup group = mGameSession != null ? mGameSession.Buildings.GetGroup(Kernel.SceneLoader.CurrentLand) : null;
            return group != null ?  group.Alchemy : null;
        }
    }
}
