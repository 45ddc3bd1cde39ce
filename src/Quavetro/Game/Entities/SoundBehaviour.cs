/*
 * Five SoundBehaviour subclasses each set the base sound name in Awake, so a scene object gets a
 * given ambient sound by adding one component; SkullSound also sets volume to 0.1.
 */
using UnityEngine;
using Quavetro.Game.Audio;

namespace Quavetro.Game.Entities
{
class BoilingSound : SoundBehaviour
{
    private void Awake()
    {
        mSoundName = "boiling";
    }
}
class FireSound : SoundBehaviour
{
    private void Awake()
    {
        mSoundName = "campfire";
    }
}
class FlagSound : SoundBehaviour
{
    private void Awake()
    {
        mSoundName = "flag";
    }
}
class LeavesSound : SoundBehaviour
{
    private void Awake()
    {
        mSoundName = "leaves";
    }
}
class SkullSound : SoundBehaviour
{
    public void Awake()
    {
        mSoundName = "skulls";
        mVolume = 0.1f;
    }
}

}
