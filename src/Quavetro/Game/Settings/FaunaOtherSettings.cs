/*
 * Bundles the dragon, firefly swarm and bee swarm settings into a single settings file. Load reads
 * the three parts in sequence, and Save writes them in the same order.
 */
namespace Quavetro.Game.Settings
{
  using System.IO;

  public class FaunaOtherSettings : BaseSettings
  {
    #region [.fields.]
    private readonly Dragon mDragon = new Dragon();

    private readonly FireflySwarm mFireflySwarm = new FireflySwarm();

    private readonly BeeSwarm mBeeSwarm = new BeeSwarm();
    #endregion

    #region [.properties.]
    public Dragon Dragon {
      get { return mDragon; }
    }

    public FireflySwarm FireflySwarm {
      get { return mFireflySwarm; }
    }

    public BeeSwarm BeeSwarm {
      get { return mBeeSwarm; }
    }
    #endregion

    #region [.ctor().]

    /// <summary>
    /// The name of the file that holds all three parts.
    /// </summary>
    public FaunaOtherSettings()
    {
      FileName = "DragonSettings.txt";
    }
    #endregion
    #region [.base class implementation.]

    /// <summary>
    /// The dragon part is always read. Each swarm part is read only if the stream still has data,
    /// so a file that holds only the dragon part still loads, and the swarms keep their field
    /// defaults.
    /// </summary>
    public override void Load(StreamReader theReader)
    {
      mDragon.Load(theReader);
      if (!theReader.EndOfStream)
        mFireflySwarm.Load(theReader);
      if (!theReader.EndOfStream)
        mBeeSwarm.Load(theReader);
    }

    public override void Save(StreamWriter theWriter)
    {
      mDragon.Save(theWriter);
      mFireflySwarm.Save(theWriter);
      mBeeSwarm.Save(theWriter);
    }
    #endregion
  }
}
