/*
 * Describes one game effect: how long it lasts, how far it stacks, its sprite, which
 * characteristics and variables it changes, and the ids of other effects it adds or removes at its
 * begin and end. It moves through two storage paths. ReadData and WriteData handle the plain
 * fields and id lists in a fixed order, and Load and Save handle the characteristic and variable
 * lists as text. The effect is attached to its EffectSettings parent through IChild, and that
 * parent supplies both the game balance used for localization and the lookup of effects named in
 * the add lists. FormatDescription uses that lookup to build nested tooltip text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Engine.Common;
using Engine.Localization;
using Engine.Storage;
using Engine.Storage.Collections;
using Quavetro.Game.Rpgs;
using Quavetro.Game.Utils;
using UnityEngine;

namespace Quavetro.Game.Settings
{
  // Описание эффекта
  public class Effect : DataBlock, IOwnerId<string>, IComparable<Effect>, IResettable, IChild, IGameBalanceHolder, IDisposable
  {
    public EffectType Type;
    public bool IsPermanent;
    public EffectType BeginRemoveEffectType;
    public EffectType EndRemoveEffectType;

    public const string InvalidId = "NULL";
    private string mId = InvalidId;
    private EffectSettings mParent;
    /// <summary>
    /// The constructor runs Expose, which sets Duration back to 0, so a new effect has a duration
    /// of 0 until data is read.
    /// </summary>
    public int Duration = 1;             //длительность действия эффекта
    
    private readonly CharacteristicList mCharacteristics = new CharacteristicList();   //ссылка на список характеристике, которые меняет эффект
    private readonly VariableList mVariables = new VariableList();

    public string NameId = string.Empty;                       //название
    public ushort StackSize = 5; // Максимальное количество эффектов
    public string SpriteName = string.Empty; //имя спрайта

    public readonly System.Collections.Generic.List<string> BeginAddEffects = new System.Collections.Generic.List<string>();
    public readonly System.Collections.Generic.List<string> EndAddEffects = new System.Collections.Generic.List<string>();

    public readonly System.Collections.Generic.List<string> BeginRemoveEffects = new System.Collections.Generic.List<string>();
    public readonly System.Collections.Generic.List<string> EndRemoveEffects = new System.Collections.Generic.List<string>();

    public string Id { get { return mId; } }

    string IOwnerId<string>.Id
    {
      get { return mId; }
      set { mId = value; }
    }

    public EffectSettings Parent
    {
      get { return mParent; }
    }

    public CharacteristicList Characteristics { get { return mCharacteristics; } }
    public VariableList Variables { get { return mVariables; } }

    /// <summary>
    /// This is resolved through the parent on each access, so it stays null until a parent is
    /// attached through IChild.
    /// </summary>
    public GameBalance GameBalance { get { return mParent != null ? mParent.GameBalance : null; } }
    public ILocalization Localization { get { return GameBalance != null ? GameBalance.Localization : null; } }
    /// <summary>
    /// Without localization the raw key is shown in braces, so NameId "Burn" gives "{Burn}".
    /// </summary>
    public string Name { get { return Localization != null ? Localization.Get(NameId) : "{" + NameId + "}"; } }

    object IChild.Parent
    {
      get { return mParent; }
      // The as-cast turns any parent that is not an EffectSettings into null.
      set { mParent = value as EffectSettings; }
    }

    public Effect()
    {
      Expose();
    }

    public override string ToString()
    {
      return Name;
    }

    /// <summary>
    /// Fields are read in exactly the order WriteData writes them, so changing one side without the
    /// other shifts every later value.
    /// </summary>
    public override void ReadData(BlockReader reader)
    {
      base.ReadData(reader);

      reader.TryRead(out mId);
      reader.TryReadEnum(out Type);
      reader.TryRead(out Duration);
      reader.TryRead(out NameId);
      reader.TryRead(out StackSize);
      reader.TryRead(out SpriteName);
      reader.TryRead(out IsPermanent);
      reader.TryReadEnum(out BeginRemoveEffectType);
      reader.TryReadEnum(out EndRemoveEffectType);
      reader.TryRead(BeginAddEffects);
      reader.TryRead(EndAddEffects);
      reader.TryRead(BeginRemoveEffects);
      reader.TryRead(EndRemoveEffects);
    }

    public override void WriteData(BlockWriter writer)
    {
      base.WriteData(writer);

      writer.Write(mId);
      writer.Write(Type);
      writer.Write(Duration);
      writer.Write(NameId);
      writer.Write(StackSize);
      writer.Write(SpriteName);
      writer.Write(IsPermanent);
      writer.Write(BeginRemoveEffectType);
      writer.Write(EndRemoveEffectType);
      writer.WriteArray(BeginAddEffects);
      writer.WriteArray(EndAddEffects);
      writer.WriteArray(BeginRemoveEffects);
      writer.WriteArray(EndRemoveEffects);
    }

    /// <summary>
    /// In the text form, base data comes first, then characteristics, then variables, and Save
    /// keeps the same order.
    /// </summary>
    public override void Load(StreamReader theReader)
    {
      base.Load(theReader);
      mCharacteristics.Load(theReader);
      mVariables.Load(theReader);
    }

    public override void Save(StreamWriter theWriter)
    {
      base.Save(theWriter);
      mCharacteristics.Save(theWriter);
      mVariables.Save(theWriter);
    }

    /// <summary>
    /// Ids are compared case-insensitively under the invariant culture, so "ABC" and "abc" are
    /// equal, and a null other sorts before this effect.
    /// </summary>
    public int CompareTo(Effect theOther)
    {
      if (theOther == null)
        return 1;
      return string.Compare(mId, theOther.mId, true, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Links both child lists back to this effect before calling their Expose, then resets the id,
    /// duration and name key. The remaining fields and the four id lists are left as they are.
    /// </summary>
    public void Expose()
    {
      ((IChild) mCharacteristics).Parent = this;
      mCharacteristics.Expose();
      ((IChild) mVariables).Parent = this;
      mVariables.Expose();
      mId = InvalidId;
      Duration = 0;
      NameId = string.Empty;
    }

    /// <summary>
    /// Releases and detaches the child lists, then empties the four id lists. They are not linked
    /// again unless Expose runs.
    /// </summary>
    public void Dispose()
    {
      mCharacteristics.Dispose();
      ((IChild) mCharacteristics).Parent = null;
      mVariables.Dispose();
      ((IChild) mVariables).Parent = null;

      BeginAddEffects.Clear();
      EndAddEffects.Clear();
      BeginRemoveEffects.Clear();
      EndRemoveEffects.Clear();
    }

    /// <summary>
    /// Builds the tooltip: a header with the name in yellow, this effect's own lines from the
    /// static overload, then the lines of each resolvable effect named in BeginAddEffects and
    /// EndAddEffects.
    /// </summary>
    public StringBuilder FormatDescription(StringBuilder theText)
    {
      if (theText.Length > 0)
        theText.Append("\n");

      theText.Append("{EFFECT}: <#FFFF00>").Append(Name).Append("</color>");

      Effect.FormatDescription(this, theText);

      // Records whether the size-tagged addition header is open. It opens at most once, at 70% if
      // a begin-list entry resolves first and at 80% otherwise, and it is closed once at the end.
      bool first = false;

      for (int i = 0; i < BeginAddEffects.Count; i++)
      {
        if (string.IsNullOrEmpty(BeginAddEffects[i]))
          continue;
        // Ids are resolved through Parent, so a list with non-empty entries needs a parent set.
        // Empty and unknown ids are skipped.
        Effect effect = Parent.Get(BeginAddEffects[i]);
        if (effect == null)
          continue;
        if (!first)
        {
          first = true;
          theText.Append("\n<size=70%>{Addition}:");
        }
        FormatDescription(effect, theText);
      }

      for (int i = 0; i < EndAddEffects.Count; i++)
      {
        if (string.IsNullOrEmpty(EndAddEffects[i]))
          continue;
        Effect effect = Parent.Get(EndAddEffects[i]);
        if (effect == null)
          continue;
        if (!first)
        {
          first = true;
          theText.Append("\n<size=80%>{Addition}:");
        }
        FormatDescription(effect, theText);
      }

      if (first)
        theText.Append("</size>");

      return theText;
    }

    /// <summary>
    /// Adds the duration only when it is positive, then one line per variable and characteristic. A
    /// line break goes before each line only if the builder already holds text, so an empty builder
    /// gets no leading newline.
    /// </summary>
    public static StringBuilder FormatDescription(Effect theEffect, StringBuilder theText)
    {
      if (theEffect.Duration > 0)
      {
        if (theText.Length > 0)
          theText.Append("\n");
        theText.Append("<#00FF00>").Append(theEffect.Duration).Append("</color> {SEC} {S_TIME}");
      }

      for (int i = 0; i < theEffect.Variables.Count; i++)
      {
        if (theText.Length > 0)
          theText.Append("\n");
        Quavetro.Game.Rpgs.Variable variable = theEffect.Variables.GetByIndex(i);
        variable.GetTextEx(theText);
      }

      for (int i = 0; i < theEffect.Characteristics.Count; i++)
      {
        if (theText.Length > 0)
          theText.Append("\n");
        Quavetro.Game.Rpgs.Characteristic characteristic = theEffect.Characteristics.GetByIndex(i);
        characteristic.Format(theText);
      }

      return theText;
    }
  }
}
