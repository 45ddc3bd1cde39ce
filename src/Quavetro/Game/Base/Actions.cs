/*
 * Callback signatures taking a transform, nothing, an int or a float; the second namespace adds a
 * scene-change callback and one taking a string ID.
 */
namespace Quavetro.Game.Base
{
    public delegate void ActionTransform(UnityEngine.Transform transf);
    public delegate void SimpleAction();
    public delegate void SimpleActionInt(int value);
    public delegate void SimpleActionFloat(float value);
}

namespace Quavetro.Game
{
    public delegate void DourAction(Base.Location nextScene);
    public delegate void OnAddExp(string ID);

}
