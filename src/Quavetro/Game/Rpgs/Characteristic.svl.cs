using System;
using System.Text;
using Engine.Common;
using Engine.Storage;
using Engine.Storage.Collections;
using Quavetro.Game.Settings;
using Quavetro.Game.Utils;

namespace Quavetro.Game.Rpgs
{

/// <summary>
/// Стандартная характеристика любой сущности игрового мира. Каждая игровая характеристика определяется типом характеристики.
/// Сами характеристики используются многими игровыми компонентами, например режимом боя, статистикой сущности, слотами,
/// бонусами от экипировки, эффектами, зонами.
/// </summary>
public class Characteristic : DataBlock, IChild, IOwnerId<ushort>, IComparable<Characteristic>, ICopyable<Characteristic>
{
	/// <summary>
	/// Marks an unassigned id. New instances start with it, and CharacteristicList reports it as
	/// its invalid item id.
	/// </summary>
	public const ushort InvalidId = 0xFFFF;
	
	public Characteristic()
	{
	}

	public Characteristic(Characteristic theOther)
	{
		Copy(theOther);
	}

	#region IChild impl

	object IChild.Parent
	{
		get { return mParent; }
		// A parent that is not an IGameBalanceHolder is stored as null, which leaves GameBalance
		// and Data null.
		set { mParent = value as IGameBalanceHolder; }
	}

	#endregion

	#region IOwnerId<ushort> impl

	ushort IOwnerId<ushort>.Id
	{
		get { return mId; }
		set { mId = value; }
	}

	#endregion

	public IGameBalanceHolder Parent
	{
		get { return mParent; }
	}

	/// <summary>
	/// Числовой идентификатор характеристики. Идентификатор является уникальным в списке характеристик.
	/// </summary>
	public ushort Id
	{
		get { return mId; }
	}

	/// <summary>
	/// Целочисленное значения характеристики.
	/// </summary>
	public int IntValue
	{
		get { return mValue; }
		set { mValue = value; }
	}
	
	/// <summary>
	/// Вещественное значения характеристики.
	/// </summary>
	public float FloatValue
	{
		// The value is fixed point in thousandths: IntValue 1500 reads as 1.5f, and FloatValue
		// 1.5f stores 1500. The cast truncates toward zero; the ±0.0005 nudge only lifts products
		// that float error leaves just below a whole thousandth, so 1.2349f stores 1234. Values
		// beyond about ±2147483 don't fit in the int.
		get { return mValue * 0.001f; }
		set { mValue = (int)(value * 1000f + (value > 0 ? 0.0005f : -0.0005f)); }
	}

	/// <summary>
	/// Целочисленное значения характеристики с учётом ограничений.
	/// </summary>
	public int IntValueInRange
	{
		get
		{
			int value = IntValue;			
			Settings.Characteristic unit = Data;
			if (unit == null)
			{
				return value;
			}

			// Max is applied last, so if MinIntValue exceeds MaxIntValue the result is
			// MinIntValue.
			value = Math.Min(unit.MaxIntValue, value);
			value = Math.Max(unit.MinIntValue, value);
			return value; 
		}
	}
	
	/// <summary>
	/// Вещественное значения характеристики с учётом ограничений.
	/// </summary>
	public float FloatValueInRange
	{
		get
		{
			float value = FloatValue;
			Settings.Characteristic unit = Data;
			if (unit == null)
			{
				return value;
			}

			// As with the int clamp, MinFloatValue wins if it exceeds MaxFloatValue.
			value = Math.Min(unit.MaxFloatValue, value);
			value = Math.Max(unit.MinFloatValue, value);
			return value; 
		}
	}
	
	/// <summary>
	/// Данные для вычисления характеристик.
	/// </summary>
	public GameBalance GameBalance
	{
		get { return mParent != null ? mParent.GameBalance : null; }
	}

	/// <summary>
	/// Настройки характеристики (описательная часть). Содержит строковые ресурсы для вывода названия,
	/// описания и т.д. Описывает, как форматировать значения характеристик.
	/// </summary>
	public Settings.Characteristic Data
	{
		// mData is reused while its Id matches mId and is looked up again after the id changes.
		// With no GameBalance it resolves to null.
		get { return UpdateData(); }
	}

	/// <summary>
	/// Тип данной характеристики.
	/// </summary>
	public CharacteristicType Type
	{
		get { return (CharacteristicType)mId; }
	}

	/// <summary>
	/// Тип значения характеристики - целый или вещественный.
	/// </summary>
	public CharValueType ValueType
	{
		// Reading Data refreshes mData, so the mData access that follows sees the current entry.
		// Reading mData alone could give a stale one.
		get { return Data != null ? mData.ValueType : CharValueType.Int; }
	}

	/// <summary>
	/// Типы единиц измерения характеристики - есть единицы измерения, а есть не измеряемые величины.
	/// Мы можем у них что-то отнимать или прибавлять.
	/// </summary>
	public CharacteristicUom Uom
	{
		get { return Data != null ? mData.Uom : CharacteristicUom.Unit; }
	}

	/// <summary>
	/// Добавлять ли пробел между значением и единицами измерения.
	/// </summary>
	public string UomSpace
	{
		get { return Data != null ? mData.UomSpace : string.Empty; }
	}

	/// <summary>
	/// Сокращённое обозначение единицы измерения.
	/// </summary>
	public string UomText
	{
		get { return Data != null ? mData.UomText : string.Empty;; }
	}

	#region DataBlock impl

	public override void ReadData(BlockReader reader)
	{
		string strId;
		reader.TryRead(out strId);
		// The id is stored as its name and mapped back through CharacteristicCache, so saved data
		// do not depend on the numeric id.
		mId = CharacteristicCache.GetValue(strId);
		reader.TryRead(out mValue);
	}

	public override void WriteData(BlockWriter writer)
	{
		writer.Write(CharacteristicCache.GetName(mId));
		writer.Write(mValue);
	}

	#endregion

	#region IComparable<Characteristic> impl

	public int CompareTo(Characteristic theOther)
	{
		// A null other sorts before this instance.
		if (theOther == null)
		{
			return 1;
		}

		return mId.CompareTo(theOther.mId);
	}

	#endregion

	#region ICopyable<Characteristic> impl

	public Characteristic Copy(Characteristic theOther)
	{
		if (theOther == null)
		{
			return this;
		}

		// Only id and value are copied. The parent stays, and Data is resolved again through this
		// instance's own parent.
		mId = theOther.Id;
		mValue = theOther.mValue;

		return this;
	}

	#endregion

	Settings.Characteristic UpdateData()
	{
		if (mData != null && mData.Id == mId)
			return mData;

		var balance = GameBalance;

		mData = (balance != null) ? balance.Characteristics.Get(mId) : null;

		return mData;
	}

	/// <summary>
	/// Записывает в буффер значение характеристики в том виде, в каком её следует выводить в интерфейсах
	/// игрокам.
	/// </summary>
	public StringBuilder Format(StringBuilder theBuffer)
	{
		if (Data == null)
		{
			return theBuffer;
		}

		if (mData.ValueType == CharValueType.Float)
		{
			return mData.Format(theBuffer, FloatValue);
		}

		return mData.Format(theBuffer, IntValue);
	}

	/// <summary>
	/// Записывает в буффер значение характеристики в том виде, в каком её следует выводить в интерфейсах
	/// игрокам.
	/// </summary>
	public StringBuilder FormatEx(StringBuilder theBuffer)
	{
		if (Data == null)
		{
			return theBuffer;
		}

		if (mData.ValueType == CharValueType.Float)
		{
			return mData.FormatEx(theBuffer, FloatValue);
		}

		return mData.FormatEx(theBuffer, IntValue);
	}

	/// <summary>
	/// Записывает в буффер значение дельта-характеристики в том виде, в каком её следует выводить в интерфейсах
	/// игрокам.
	/// </summary>
	public StringBuilder FormatDiffValue(StringBuilder theBuffer, CharacteristicList theOtherCharacteristics)
	{
		if (Data == null)
		{
			return theBuffer;
		}

		if (mData.ValueType == CharValueType.Float)
		{
			// With no other list, or no matching entry in it, the other value is 0 and the diff
			// equals this value.
			float otherValue = theOtherCharacteristics != null ? theOtherCharacteristics.GetFloatValue(mId) : 0;
			return mData.FormatDiffValue(theBuffer, FloatValue - otherValue);
		}
		
		int otherValue2 = theOtherCharacteristics != null ? theOtherCharacteristics.GetIntValue(mId) : 0;
		return mData.FormatDiffValue(theBuffer, IntValue - otherValue2);
	}

	private IGameBalanceHolder mParent;
	private Settings.Characteristic mData;
	private int mValue;
	private ushort mId = InvalidId;
}

/// <summary>
/// Коллекция характеристик любой сущности игрового мира (ентити, эффекта, апгрейда и т.д.)
/// </summary>
public class CharacteristicList : SortedList<ushort, Characteristic>, IChild, IGameBalanceHolder, ICopyable<CharacteristicList>
{
	public CharacteristicList()
		: base(true)
	{
	}

	#region IChild impl

	object IChild.Parent
	{
		get { return mParent; }
		set { mParent = value as IGameBalanceHolder; }
	}

	#endregion

	#region IGameBalanceHolder impl

	public GameBalance GameBalance
	{
		get { return mParent != null ? mParent.GameBalance : null; }
	}

	#endregion

	public override ushort GetUniqueItemId()
	{
		return GetUniqueItemId<Characteristic>(this);
	}

	public override ushort GetInvalidItemId()
	{
		return Rpgs.Characteristic.InvalidId;
	}

	#region ICopyable<CharacteristicList> impl

	public CharacteristicList Copy(CharacteristicList theOther)
	{
		if (theOther == null)
		{
			return this;
		}

		// Replaces all contents with fresh copies, so later edits to either list don't reach the
		// other.
		Clear();
		for (int i = 0; i < theOther.Count; ++i)
		{
			var characteristic = new Characteristic(theOther.GetByIndex(i));
			Add(characteristic);
		}

		return this;
	}

	#endregion
    
	/// <summary>
	/// Returns theDefault only when the id is absent, not when the stored value is 0.
	/// </summary>
	public int GetIntValue(ushort theCharId, int theDefault = 0)
	{
        Characteristic charState = Get(theCharId);
		if (charState == null)
		{
			return theDefault;
		}

		return charState.IntValue;
	}
	
	public float GetFloatValue(ushort theCharId, float theDefault = 0)
	{
		Characteristic charState = Get(theCharId);
		if (charState == null)
		{
			return theDefault;
		}

		return charState.FloatValue;
	}

	public int GetIntValue(CharacteristicType theCharType, int theDefault = 0)
	{
		return GetIntValue((ushort)theCharType, theDefault);
	}

	public float GetFloatValue(CharacteristicType theCharType, float theDefault = 0)
	{
		return GetFloatValue((ushort)theCharType, theDefault);
	}

	protected IGameBalanceHolder mParent;
}

} // Quavetro.Game.Rpgs
