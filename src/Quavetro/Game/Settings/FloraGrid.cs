/*
 * Stores the plant placement points for one location as a dictionary keyed by point id. Load and
 * Save build the file name from the location and Path. When AutoGrid is set, they use the local
 * file system directly instead of the engine file manager. A file that starts with '-' is parsed
 * as comma-separated x,y lines and then saved again at once in the current format.
 */
namespace Quavetro.Game.Settings
{
  using System;
  using System.Globalization;
  using System.IO;
  using Engine.Common;
  using Engine.Storage.Collections;
  using Quavetro.Game.Base;
  using UnityEngine;
  using IO = Engine.IO;

  /// <summary>
  /// Сетка точек для размещения растений.
  /// </summary>
  public class FloraGrid : IndexedDictionary<uint, FloraGridPoint>, IOwnerId<int>
  {
    #region [.fields.]
    /// <summary>
    /// Признак автогенерируемой сетки
    /// </summary>
    public bool AutoGrid;

    /// <summary>
    /// Also serves as the IOwnerId&lt;int&gt; id, through a cast to and from int.
    /// </summary>
    private Location mLocation = Location.Unknown;

    private string mPath = string.Empty;

    public const string SuffixName = "FloraGrid";

    public const uint FileVersion = 2;
    #endregion

    #region [.ctor().]

    public FloraGrid() : base(false) { }

    public FloraGrid(Location theLocation) : base(false) { mLocation = theLocation; }
    #endregion
    #region [.Service.]

    int IOwnerId<int>.Id {
      get { return (int)mLocation; }
      set { mLocation = (Location)value; }
    }

    /// <summary>
    /// Локация на которой размещен грид.
    /// </summary>
    public Location Location {
      get { return mLocation; }
    }

    public string Path {
      get { return mPath; }
      set { mPath = value; }
    }

    /// <summary>
    /// Имя файла настроек.
    /// </summary>
    public string FileName {
      // For example, a location named Forest gives ForestFloraGrid.txt.
      get { return String.Format("{0}{1}.txt", mLocation, SuffixName); }
    }

    protected override uint GetUniqueItemId() { return Dictionary<uint, FloraGridPoint>.GetUniqueItemId<FloraGridPoint>(this); }

    /// <summary>
    /// uint.MaxValue is reserved as the invalid point id.
    /// </summary>
    protected override uint GetInvalidItemId() { return uint.MaxValue; }
    #endregion

    /// <summary>
    /// The first byte decides the format. The stream is then rewound, because that read consumed
    /// the byte and both parsers need the whole file. Returns false only when the file cannot be
    /// opened.
    /// </summary>
    public bool Load()
    {
      var fullName = IO.PathEx.Combine(mPath, FileName);
      var stream = OpenRead(fullName);
      if (stream == null)
        return false;
      var isPrevVersion = stream.ReadByte() == '-';
      stream.Seek(0, SeekOrigin.Begin);
      if (isPrevVersion) {
        LoadPrevVersion(stream);
        // Rewrites the file at once, so the next Load takes the current-format branch.
        Save();
      }
      else {
        var reader = new StreamReader(stream);
        Load(reader);
        reader.Close();
      }
      return true;
    }

    public bool Save()
    {
      var fullName = IO.PathEx.Combine(mPath, FileName);
      var stream = OpenWrite(fullName);
      if (stream == null)
        return false;
      var writer = new StreamWriter(stream);
      Save(writer);
      writer.Close();
      return true;
    }

    /// <summary>
    /// With AutoGrid, an existing file on disk is opened directly; otherwise the call falls through
    /// to the engine file manager.
    /// </summary>
    public Stream OpenRead(string thePath)
    {
      if (AutoGrid && File.Exists(thePath))
        return File.OpenRead(thePath);
      return IO.FileManager.OpenRead(thePath);
    }

    /// <summary>
    /// With AutoGrid, any exception from File.Create becomes a null result, which Save reports as
    /// false.
    /// </summary>
    public Stream OpenWrite(string thePath)
    {
      if (AutoGrid)
        try {
          return File.Create(thePath);
        }
        catch {
          return null;
        }
      return IO.FileManager.OpenWrite(thePath);
    }

    private bool LoadPrevVersion(Stream theStream)
    {
      if (theStream == null)
        return false;
      using (var reader = new StreamReader(theStream)) {
        var s = reader.ReadToEnd();
        var strArray = s.Split('\n');
        for (var i = 0; i < strArray.Length; ++i) {
          if (strArray[i].IndexOf(",") <= -1)
            continue;
          var expectedValues = strArray[i].Split(',');
          // Invariant culture makes '.' the decimal separator whatever the system locale.
          var x = float.Parse(expectedValues[0], CultureInfo.InvariantCulture);
          var y = float.Parse(expectedValues[1], CultureInfo.InvariantCulture);
          var point = new FloraGridPoint();
          ((IOwnerId<uint>)point).Id = (uint)i;
          point.Position = new Vector2(x, y);
          Add(point);
        }
        reader.Close();
      }
      return true;
    }
  }
}
