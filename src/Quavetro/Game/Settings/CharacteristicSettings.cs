/*
 * Defines characteristics and the settings list that holds them. Each Characteristic has an id
 * that is also its CharacteristicType value, a localization text id, a unit of measure, a sign
 * flag and integer bounds that also read as fixed-point floats in thousandths. Its Format methods
 * append values to a StringBuilder, either as plain text or with rich-text color and sprite tags.
 * CharacteristicSettings keys the list by id and links each Characteristic to the GameBalance, and
 * through it to the localizer. CharacteristicCache maps enum names to ids and back.
 */
namespace Quavetro.Game.Settings
{
  using System;
  using System.Text;
  using Rpgs;
  using Engine.Common;
  using Engine.Localization;
  using Engine.Storage;
  using Engine.Storage.Collections;
  using Utils;

  public class Characteristic : DataBlock, IOwnerId<ushort>, IComparable<Characteristic>, IChild
  {
    /// <summary>
    /// Уникальный (в рамках настроек хар-к) идентификатор
    /// </summary>
    private ushort mId = InvalidId;

    /// <summary>
    /// Версия для локализации
    /// </summary>
    public string Name = string.Empty;

    /// <summary>
    /// ID для локализации
    /// </summary>
    public string TextId = string.Empty;

    public CharValueType ValueType;
    public CharacteristicUom Uom;
    public string UomText = string.Empty;
    public bool ShowSign = true;
    /// <summary>
    /// The defaults span the whole int range; the float accessors read these values in thousandths,
    /// so 1250 is 1.25.
    /// </summary>
    protected int mMinValue = int.MinValue;
    protected int mMaxValue = int.MaxValue;

    /// <summary>
    /// Marks an unassigned id; CharacteristicCache.GetValue and
    /// CharacteristicSettings.GetInvalidItemId also return it.
    /// </summary>
    public const ushort InvalidId = ushort.MaxValue;
    public const float  FloatCoffInv = 1000f;
    public const float  FloatCoff = 0.001f;
    public const float  FloatDelta = 0.0005f;

    #region IChild

    /// <summary>
    /// Возвращает/устанавливает родительский объект, владеющий текущим объектом
    /// </summary>
    object IChild.Parent
    {
      get { return Parent; }
      // Any parent that is not a CharacteristicSettings is stored as null, which also cuts the
      // path to GameBalance and Localization.
      set { Parent = value as CharacteristicSettings; }
    }

    #endregion

    #region IOwnerId

    /// <summary>
    /// Возвращает/устанавливает идентификатор владельца
    /// </summary>
    ushort IOwnerId<ushort>.Id
    {
      get { return mId; }
      set { mId = value; }
    }

    #endregion

    /// <summary>
    /// Возвращает идентификатор характеристики
    /// </summary>
    public ushort Id
    {
      get { return mId; }
    }

    public CharacteristicType Type
    {
      // A characteristic with id N is the CharacteristicType whose value is N.
      get { return (CharacteristicType)mId; }
    }

    /// <summary>
    /// Возвращает локализованное название характеристики
    /// </summary>
    /// <returns>Название характеристики</returns>
    public string Text
    {
      // Without a localizer the text id is shown in braces, e.g. TextId ArmorName gives
      // {ArmorName}.
      get { return Localization != null ? Localization.Get(TextId) : "{" + TextId + "}"; }
    }

    public int MinIntValue
    {
      get { return mMinValue; }
      set { mMinValue = value; }
    }

    public float MinFloatValue
    {
      get { return mMinValue * FloatCoff; }
      // Scales to thousandths and adds FloatDelta toward the value's sign before the cast
      // truncates toward zero. For example, 1.25 becomes 1250.0005 and then 1250, and a product
      // that lands at 1999.9999 becomes 2000 instead of 1999. Likewise -0.5 becomes -500, and 0
      // stays 0.
      set { mMinValue = (int)(value * FloatCoffInv + (value > 0 ? FloatDelta : -FloatDelta)); }
    }

    public int MaxIntValue
    {
      get { return mMaxValue; }
      set { mMaxValue = value; }
    }

    public float MaxFloatValue
    {
      get { return mMaxValue * FloatCoff; }
      set { mMaxValue = (int)(value * FloatCoffInv + (value > 0 ? FloatDelta : -FloatDelta)); }
    }

    /// <summary>
    /// Возвращает игровой баланс
    /// </summary>
    public GameBalance GameBalance
    {
      // Null until the characteristic sits in a settings list whose own parent is a GameBalance.
      get { return Parent != null ? Parent.Parent : null; }
    }

    /// <summary>
    /// Возвращает/устанавливает родительский объект
    /// </summary>
    public CharacteristicSettings Parent { get; private set; }

    /// <summary>
    /// Возвращает локализатор
    /// </summary>
    public ILocalization Localization
    {
      get { return GameBalance != null ? GameBalance.Localization : null; }
    }

    /// <summary>
    /// Unit and UnitsPerSecond put a space before the unit text, e.g. "5 hp"; every other unit,
    /// such as Percent, is glued on, e.g. "5%".
    /// </summary>
    public string UomSpace
    {
      get
      {
        switch (Uom)
        {
        case CharacteristicUom.Unit:
        case CharacteristicUom.UnitsPerSecond:
          return " ";

        default:
          return string.Empty;
        }
      }
    }

    #region DataBlock

    /// <summary>
    /// Производит чтение информации из блока данных
    /// </summary>
    /// <param name="reader">Объект чтения блока данных</param>
    public override void ReadData(BlockReader reader)
    {
      // The read order must match WriteData. ShowSign is read only when the block has data left,
      // so a block that ends after the bounds keeps the default true.
      reader.TryRead(out mId);
      reader.TryRead(out Name);
      reader.TryReadEnum(out ValueType);
      reader.TryReadEnum(out Uom);
      reader.TryRead(out TextId);
      reader.TryRead(out UomText);
      reader.TryRead(out mMinValue);
      reader.TryRead(out mMaxValue);
      if (!reader.Eob)
        reader.TryRead(out ShowSign);
    }

    /// <summary>
    /// Производит запись информации в блок данных
    /// </summary>
    /// <param name="writer">Объект записи блока данных</param>
    public override void WriteData(BlockWriter writer)
    {
      writer.Write(mId);
      writer.Write(Name);
      writer.Write(ValueType);
      writer.Write(Uom);
      writer.Write(TextId);
      writer.Write(UomText);
      writer.Write(mMinValue);
      writer.Write(mMaxValue);
      writer.Write(ShowSign);
    }

    #endregion

    #region IComparable

    /// <summary>
    /// Сравнивает два объекта
    /// </summary>
    /// <param name="theOther">Другой объект</param>
    /// <returns>Признак того, что первый объект меньше другого (Less), равен (Equal) или больше (Greater)</returns>
    public int CompareTo(Characteristic theOther)
    {
      // Orders by id; a null argument sorts before this characteristic.
      return theOther == null ? 1 : mId.CompareTo(theOther.mId);
    }

    #endregion

    /// <summary>
    /// Возвращает текст для единицы измерения
    /// </summary>
    /// <param name="theUom">Единица измерения</param>
    /// <returns>Текст</returns>
    public static string GetUomText(CharacteristicUom theUom)
    {
      switch (theUom)
      {
      case CharacteristicUom.Unit:
        return "unit";
      case CharacteristicUom.Percent:
        return "%";
      case CharacteristicUom.UnitsPerSecond:
        return "unit/sec";
      }
      return string.Empty;
    }

    /// <summary>
    /// Appends sign, magnitude, unit and localized name. E.g. ShowSign true, value -5, Uom Unit,
    /// UomText "hp" and Text "Health" give "-5 hp Health"; zero never gets a sign.
    /// </summary>
    public StringBuilder Format(StringBuilder theBuffer, int theValue)
    {
      if (theValue != 0)
      {
        if (theValue > 0)
        {
          if (ShowSign)
            theBuffer.Append("+");
        }
        else
        {
          if (ShowSign)
            theBuffer.Append("-");
        }
      }

      theBuffer.Append(Math.Abs(theValue));

      theBuffer.Append(UomSpace);
      theBuffer.Append(UomText);
      theBuffer.Append(" ").Append(Text);

      return theBuffer;
    }

    public StringBuilder Format(StringBuilder theBuffer, float theValue)
    {
      if (theValue > 0)
      {
        if (ShowSign)
          theBuffer.Append("+");        
      }
      else if (theValue < 0)
      {
        if (ShowSign)
          theBuffer.Append("-");
      }
    
      // The 0.### pattern prints at most three decimals with no trailing zeros, e.g. 1.5 as "1.5"
      // and 0.12345 as "0.123", using the current culture's decimal separator.
      theBuffer.Append(Math.Abs(theValue).ToString("0.###"));

      theBuffer.Append(UomSpace);
      theBuffer.Append(UomText);
      theBuffer.Append(" ").Append(Text);
      return theBuffer;
    }

    /// <summary>
    /// Writes "Name: value unit" with the value in a white tag for zero, green for gains and red
    /// for losses, and the unit in its own color tag. E.g. Text "Armor", value 3, ShowSign, Uom
    /// Unit and UomText "pt" give "Armor: &lt;#00FF00&gt;+3&lt;/color&gt; &lt;#FECA42&gt;
    /// pt&lt;/color&gt; ", whose trailing space keeps consecutive calls apart.
    /// </summary>
    public StringBuilder FormatEx(StringBuilder theBuffer, int theValue)
    {
      theBuffer.Append(Text);
      theBuffer.Append(": ");

      if (theValue == 0)
        theBuffer.Append("<#FFFFFF>");
      else if (theValue > 0)
      {
        theBuffer.Append("<#00FF00>");
        if (ShowSign)
          theBuffer.Append("+");
      }
      else
      {
        theBuffer.Append("<#FF0000>");
        if (ShowSign)
          theBuffer.Append("-");
      }

      theBuffer.Append(Math.Abs(theValue)).Append("</color>");

      theBuffer.Append(" <#FECA42>").Append(UomSpace).Append(UomText).Append("</color> ");
      return theBuffer;
    }

    public StringBuilder FormatEx(StringBuilder theBuffer, float theValue)
    {
      theBuffer.Append(Text);
      theBuffer.Append(": ");

      if (theValue == 0f)
        theBuffer.Append("<#FFFFFF>");
      else if (theValue > 0)
      {
        theBuffer.Append("<#00FF00>");
        if (ShowSign)
          theBuffer.Append("+");
      }
      else
      {
        theBuffer.Append("<#FF0000>");
        if (ShowSign)
          theBuffer.Append("-");
      }

      theBuffer.Append(Math.Abs(theValue).ToString("0.###"));

      theBuffer.Append("</color>");

      theBuffer.Append(" <#FECA42>").Append(UomSpace).Append(UomText).Append("</color> ");
      return theBuffer;
    }

    /// <summary>
    /// Appends nothing for zero. Otherwise it writes a space, a green tag with an up-arrow sprite
    /// or a red tag with a down-arrow sprite, then sign, magnitude and unit text, without the
    /// characteristic name. E.g. -2 with ShowSign, Uom Percent and UomText "%" gives "
    /// &lt;#FF0000&gt;&lt;sprite name="ArrowDown" tint=1&gt;-2%&lt;/color&gt;".
    /// </summary>
    public StringBuilder FormatDiffValue(StringBuilder theBuffer, int theValue)
    {
      if (theValue.Equals(0))
        return theBuffer;

      if (theValue > 0)
      {
        theBuffer.AppendFormat(" <#00FF00>").Append("<sprite name=\"ArrowUp\" tint=1>");
        if (ShowSign)
          theBuffer.Append("+");
      }
      else
      {
        theBuffer.AppendFormat(" <#FF0000>").Append("<sprite name=\"ArrowDown\" tint=1>");
        if (ShowSign)
          theBuffer.Append("-");
      }

      theBuffer.Append(Math.Abs(theValue)).Append(UomSpace).Append(UomText);
      theBuffer.Append("</color>");
      return theBuffer;
    }

    public StringBuilder FormatDiffValue(StringBuilder theBuffer, float theValue)
    {
      // Only an exact 0 returns the buffer unchanged; the magnitude uses the same 0.### pattern as
      // Format.
      if (theValue.Equals(0f))
        return theBuffer;

      if (theValue > 0)
      {
        theBuffer.AppendFormat(" <#00FF00>").Append("<sprite name=\"ArrowUp\" tint=1>");
        if (ShowSign)
          theBuffer.Append("+");
      }
      else
      {
        theBuffer.AppendFormat(" <#FF0000>").Append("<sprite name=\"ArrowDown\" tint=1>");
        if (ShowSign)
          theBuffer.Append("-");
      }

      theBuffer.Append(Math.Abs(theValue).ToString("0.###"));
      theBuffer.Append(UomSpace).Append(UomText);
      theBuffer.Append("</color>");
      return theBuffer;
    }

    /// <summary>
    /// Maps the four listed creature classes to their resistance characteristic; any other class
    /// gives None.
    /// </summary>
    public static CharacteristicType GetCreatureResistance(CreatureClass theCreatureClass)
    {
      switch (theCreatureClass)
      {
      case CreatureClass.Animal:
        return CharacteristicType.AnimalResistance;

      case CreatureClass.Insectoid:
        return CharacteristicType.IncectoidResistance;

      case CreatureClass.Ogroid:
        return CharacteristicType.OgroideResistance;

      case CreatureClass.Undead:
        return CharacteristicType.UndeadResistance;

      default:
        return CharacteristicType.None;
      }
    }

    /// <summary>
    /// Damage counterpart of GetCreatureResistance, with the same classes and the same None
    /// fallback.
    /// </summary>
    public static CharacteristicType GetCreatureDamage(CreatureClass theCreatureClass)
    {
      switch (theCreatureClass)
      {
      case CreatureClass.Animal:
        return CharacteristicType.AnimalDamage;

      case CreatureClass.Insectoid:
        return CharacteristicType.InsectoidDamage;

      case CreatureClass.Ogroid:
        return CharacteristicType.OgroideDamage;

      case CreatureClass.Undead:
        return CharacteristicType.UndeadDamage;

      default:
        return CharacteristicType.None;
      }
    }

    public static CharacteristicType GetCreatureDamagePercent(CreatureClass theCreatureClass)
    {
      switch (theCreatureClass)
      {
      case CreatureClass.Animal:
        return CharacteristicType.AnimalDamagePercent;

      case CreatureClass.Insectoid:
        return CharacteristicType.InsectoidDamagePercent;

      case CreatureClass.Ogroid:
        return CharacteristicType.OgroideDamagePercent;

      case CreatureClass.Undead:
        return CharacteristicType.UndeadDamagePercent;

      default:
        return CharacteristicType.None;
      }
    }

    /// <summary>
    /// Maps the four listed effect types to a block-chance characteristic; any other type gives
    /// None.
    /// </summary>
    public static CharacteristicType GetEffectBlockChance(EffectType theEffectType)
    {
      switch (theEffectType)
      {
        case EffectType.Bleed:
          return CharacteristicType.BleedBlockChance;
        case EffectType.Burning:
          return CharacteristicType.BurningBlockChance;
        case EffectType.Poison:
          return CharacteristicType.PosionBlockChance;
        case EffectType.Stunning:
          return CharacteristicType.StunningBlockChance;
        default:
          return CharacteristicType.None;
      }
    }

    /// <summary>
    /// Matches names case-insensitively; null, empty or unknown names make Enum.Parse throw, which
    /// the catch turns into None. A numeric string parses to that number even when no member has
    /// it.
    /// </summary>
    public static CharacteristicType GetType(string theName)
    {
      try
      {
        return (CharacteristicType)Enum.Parse(typeof(CharacteristicType), theName, true);
      }
      catch
      {
        return CharacteristicType.None;
      }
    }
  }

  public static class CharacteristicCache
  {
    /// <summary>
    /// Names missing from the cache give InvalidId; found values are narrowed from int to ushort.
    /// </summary>
    public static ushort GetValue(string theName)
    {
      int lValue;
      return Cache.TryGetValue(theName, out lValue) ? (ushort)lValue : Characteristic.InvalidId;
    }

    public static string GetName(ushort theValue)
    {
      return Cache.GetName(theValue);
    }

    public static readonly EnumCache<CharacteristicType> Cache = new EnumCache<CharacteristicType>();
  }

  public class CharacteristicSettings : SortedListSettings<ushort, Characteristic>, IChild
  {
    /// <summary>
    /// Владелец настроек
    /// </summary>
    private GameBalance mParent;

    public CharacteristicSettings()
    {
      FileName = "CharacteristicSettings.txt";
    }

    #region IChild

    /// <summary>
    /// Возвращает/устанавливает родительский объект, владеющий текущим объектом
    /// </summary>
    object IChild.Parent
    {
      get { return mParent; }
      // Only a GameBalance is kept; any other parent leaves mParent null, so each Characteristic's
      // GameBalance and Localization become null.
      set { mParent = value as GameBalance; }
    }

    #endregion

    /// <summary>
    /// Возвращает родительский объект
    /// </summary>
    public GameBalance Parent
    {
      get { return mParent; }
    }

    /// <summary>
    /// Возвращает уникальный идентификатор для вставляемого в список объекта
    /// </summary>
    /// <returns>Идентификатор</returns>
    public override ushort GetUniqueItemId()
    {
      // Delegates to the shared generic helper for Characteristic items.
      return GetUniqueItemId<Characteristic>(this);
    }

    /// <summary>
    /// Возвращает идентификатор невалидного объекта
    /// </summary>
    /// <returns>Идентификатор</returns>
    public override ushort GetInvalidItemId()
    {
      return Characteristic.InvalidId;
    }
  }
}
