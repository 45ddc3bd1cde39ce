// Stand-in for Unity's script attributes (Unity engine) and ISerializationCallbackReceiver.
// RequireComponent is acted on by AddComponent; SerializeField marks the fields that Instantiate copies.
using System;

namespace UnityEngine
{
	public sealed class SerializeField : Attribute
	{
	}

	public sealed class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public abstract class PropertyAttribute : Attribute
	{
		public int order { get; set; }
	}

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public class TooltipAttribute : PropertyAttribute
	{
		public readonly string tooltip;

		public TooltipAttribute(string theTooltip)
		{
			tooltip = theTooltip;
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public Type m_Type1;
		public Type m_Type2;

		public RequireComponent(Type theRequiredComponent)
		{
			m_Type0 = theRequiredComponent;
		}

		public RequireComponent(Type theRequiredComponent, Type theRequiredComponent2)
		{
			m_Type0 = theRequiredComponent;
			m_Type1 = theRequiredComponent2;
		}

		public RequireComponent(Type theRequiredComponent, Type theRequiredComponent2, Type theRequiredComponent3)
		{
			m_Type0 = theRequiredComponent;
			m_Type1 = theRequiredComponent2;
			m_Type2 = theRequiredComponent3;
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string theMenuName)
		{
		}

		public AddComponentMenu(string theMenuName, int theOrder)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public sealed class ContextMenu : Attribute
	{
		public ContextMenu(string theItemName)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	public sealed class CreateAssetMenuAttribute : Attribute
	{
		public string menuName { get; set; }

		public string fileName { get; set; }

		public int order { get; set; }
	}

	public interface ISerializationCallbackReceiver
	{
		void OnBeforeSerialize();

		void OnAfterDeserialize();
	}
}

namespace UnityEngine.Serialization
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true, Inherited = false)]
	public class FormerlySerializedAsAttribute : Attribute
	{
		private string mOldName;

		public FormerlySerializedAsAttribute(string theOldName)
		{
			mOldName = theOldName;
		}

		public string oldName
		{
			get { return mOldName; }
		}
	}
}
