/*
 * Day and night timing settings, plus a ten-entry difficulty table where each entry starts at 5;
 * HourLength converts between hours and seconds.
 */
namespace Quavetro.Game.Settings
{
  using Engine.Storage;

  public class DayCycleSettings : BaseSettings
  {
    public int[] DifficultyLevels;
    public int HourLength = 60;
    public int HourCount = 24;
    public int DayHourCount = 12;
    public int StartHour = 7;
    public float DayNightTransitionDuration = 1;

    public DayCycleSettings()
    {
      FileName = "DayCycleSettings.txt";
      DifficultyLevels = new int[10];
      for (int i = 0; i < DifficultyLevels.Length; i++)
        DifficultyLevels[i] = 5;
    }

    public override void ReadData(BlockReader reader)
    {
      HourLength = reader.ReadInt();
      HourCount = reader.ReadInt();
      DayHourCount = reader.ReadInt();
      StartHour = reader.ReadInt();
      // The four timing values are always read. The difficulty array and the transition duration
      // are read only while the block has data left, so shorter blocks keep the defaults.
      if (!reader.Eob)
        reader.TryRead(DifficultyLevels);
      if (!reader.Eob)
        reader.TryRead(out DayNightTransitionDuration);
    }

    public override void WriteData(BlockWriter writer)
    {
      writer.Write(HourLength);
      writer.Write(HourCount);
      writer.Write(DayHourCount);
      writer.Write(StartHour);
      writer.WriteArray(DifficultyLevels);
      writer.Write(DayNightTransitionDuration);
    }

    public float ConvertHoursToSec(float time)
    {
      // With HourLength 60, 2.5 hours give 150; a HourLength of 0 makes ConvertSecToHours yield
      // Infinity or NaN.
      return time * HourLength;
    }

    public float ConvertSecToHours(float time)
    {
      return time / HourLength;
    }
  }
}
