/*
 * Builds immediate-mode Unity GUILayout editor panels: indented rows, foldouts, typed text fields,
 * image and text popups, enum and value drop-downs, and list editors with add, clone, remove and
 * sort buttons. Every drawing method runs inside a GUI pass and reads or updates instance state:
 * IndentLevel sets the left spacing, mFolouts keeps fold state by key, and the counters
 * selectNumber, popupNumber and ComboBoxLastId advance once per call so each control finds its own
 * slot in isSelect, isOpen or the combo box. Because slots are found by call order, the same
 * controls must be drawn in the same order each pass for state to stay with its control. Remove
 * and reorder pick an element by matching its public field called name against activeElementID.
 * DrawMain lets a host editor show this one by setting the host's onDrawEditor to DrawEditor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Engine.Common;
using UnityEngine;
using Quavetro.Game.GameEditor;

namespace Quavetro.Game.Utils
{
	public class GEBase
	{
		/// <summary>
		/// Parameterless callback used for render blocks passed to GEIndent and for the add and
		/// remove actions of DrawAddRemoveButton.
		/// </summary>
		public delegate void Func();

		/// <summary>
		/// Produces a fresh element each time the Add button is pressed in the factory overload of
		/// DrawAddRemoveButton.
		/// </summary>
		public delegate T ItemFactory<T>();

		public GUISkin skin;

		/// <summary>
		/// Pixels of horizontal space per indent level; GEBeginIndent multiplies it by IndentLevel,
		/// so level 3 gives 60 pixels.
		/// </summary>
		public static int TAB_SIZE = 20;

		private string editorName;

		/// <summary>
		/// Color.clear means no tint; any other value tints the DrawMain button.
		/// </summary>
		public Color mainColor = Color.clear;

		/// <summary>
		/// Host editor whose onDrawEditor is replaced when this editor's DrawMain button is
		/// pressed; with null the press does nothing.
		/// </summary>
		public GEBase activeEditor;

		public Func onDrawEditor;

		/// <summary>
		/// Indent depth in levels, not pixels; callers raise and lower it around nested content and
		/// must restore it afterwards.
		/// </summary>
		public int IndentLevel;

		/// <summary>
		/// Per-call counter into isOpen: each Popup or ImgPopup call uses the current value as its
		/// slot and then increments it.
		/// </summary>
		public int popupNumber;

		/// <summary>
		/// Id handed to GEComboBox.Draw and incremented on every FieldEnum or DropDownList call, so
		/// each combo box in a pass gets a distinct id by call order.
		/// </summary>
		public int ComboBoxLastId;

		/// <summary>
		/// Open or closed flag for each popup slot, indexed by popupNumber and grown one slot per
		/// call when too short.
		/// </summary>
		private List<bool> isOpen = new List<bool>();

		/// <summary>
		/// Compared with each element's public name field to pick the element for remove, move up,
		/// move down and index lookup.
		/// </summary>
		public string activeElementID = string.Empty;

		public int selectNumber;

		/// <summary>
		/// Selection flag per SelectBlock slot, indexed by selectNumber; SelectBlock keeps at most
		/// one slot set after it handles a toggle that is on.
		/// </summary>
		public List<bool> isSelect = new List<bool>();

		public bool isLoad;

		private Color color;

		public Rect windRect;

		/// <summary>
		/// Fold state keyed by a string; keys absent from the map read as folded.
		/// </summary>
		protected readonly Dictionary<string, bool> mFolouts = new Dictionary<string, bool>();

		public Vector2 scrollPos = Vector2.zero;

		/// <summary>
		/// One scroll position shared by every open popup list of this instance.
		/// </summary>
		public Vector2 scrollPopup = Vector2.zero;

		public GEBase(string name)
		{
			editorName = name;
			// Reads the shared skin when the editor is constructed.
			skin = GEMain.skin;
		}

		/// <summary>
		/// Wraps render in one indented horizontal row so its controls start IndentLevel * TAB_SIZE
		/// pixels from the left.
		/// </summary>
		public void GEIndent(Func render)
		{
			GEBeginIndent();
			render();
			GEEndIndent();
		}

		public string EditorName => editorName;

		public void GEBeginIndent()
		{
			GUILayout.BeginHorizontal();
			GUILayout.Space(IndentLevel * TAB_SIZE);
		}

		public void GEEndIndent()
		{
			GUILayout.EndHorizontal();
		}

		/// <summary>
		/// Draws a select toggle next to a foldout and returns whether the foldout is open; the
		/// slot is chosen by selectNumber, which then advances.
		/// </summary>
		public bool SelectBlock(string contentName)
		{
			// Grows the list by one slot when this call's slot does not exist yet.
			if (isSelect.Count <= selectNumber)
			{
				isSelect.Add(item: false);
			}
			bool visibility = false;
			GEIndent(delegate
			{
				GUILayout.BeginHorizontal();
				isSelect[selectNumber] = GUILayout.Toggle(isSelect[selectNumber], string.Empty, skin.toggle, GUILayout.Width(30f));
				// Turning one toggle on clears all others first, so the toggles act like a radio
				// group.
				if (isSelect[selectNumber])
				{
					for (int i = 0; i < isSelect.Count; i++)
					{
						isSelect[i] = false;
					}
					isSelect[selectNumber] = true;
				}
				// Saves the tint so the yellow highlight of the selected row does not leak into
				// later controls.
				color = GUI.color;
				if (isSelect[selectNumber])
				{
					GUI.color = Color.yellow;
				}
				// The fold state is keyed by contentName, so two blocks with the same title open
				// and close together.
				Foldout(contentName, out visibility);
				GUI.color = color;
				GUILayout.EndHorizontal();
			});
			selectNumber++;
			return visibility;
		}

		/// <summary>
		/// Draws the fold button, flips aVisible when it is clicked, and returns true only in the
		/// pass where it was clicked.
		/// </summary>
		public bool FoldoutRaw(string contentName, ref bool aVisible)
		{
			// The arrow shows the state before the click: right-pointing when folded,
			// down-pointing when open.
			string buttonName = ((!aVisible) ? ("►   " + contentName) : ("▼   " + contentName));
			bool aPressed = false;
			GEIndent(delegate
			{
				if (GUILayout.Button(buttonName, skin.button))
				{
					aPressed = true;
				}
			});
			if (aPressed)
			{
				aVisible = !aVisible;
			}
			return aPressed;
		}

		/// <summary>
		/// Loads the stored state for the name, lets the button toggle it, stores it back, and
		/// returns the new visibility.
		/// </summary>
		public bool ShowFoldout(string theFoloutName)
		{
			bool flexVisible = IsFoloutVisible(theFoloutName);
			FoldoutRaw(theFoloutName, ref flexVisible);
			SetFoloutVisibility(theFoloutName, flexVisible);
			return flexVisible;
		}

		/// <summary>
		/// Keeps the label and the storage key apart, so the label can change (for example an
		/// item's name) while its fold state stays attached to the key.
		/// </summary>
		public bool Foldout(string theFoloutName, string theFoloutKey, out bool theVisible)
		{
			theVisible = IsFoloutVisible(theFoloutKey);
			bool pressed = FoldoutRaw(theFoloutName, ref theVisible);
			SetFoloutVisibility(theFoloutKey, theVisible);
			return pressed;
		}

		public bool Foldout(string theFoloutName, out bool theVisible)
		{
			theVisible = IsFoloutVisible(theFoloutName);
			bool pressed = FoldoutRaw(theFoloutName, ref theVisible);
			SetFoloutVisibility(theFoloutName, theVisible);
			return pressed;
		}

		public void ItemImageField(string theItemId)
		{
			Texture2D itemImage = Kernel.ItemSprites.GetTextureEx(theItemId);
			DrawTextureField(itemImage);
		}

		public void DrawTextureField(Texture2D theTexture)
		{
			GEBeginIndent();
			DrawTexture(theTexture);
			GEEndIndent();
		}

		/// <summary>
		/// A null texture is replaced by the sprite looked up as Unknown; if that also yields
		/// nothing, no box is drawn.
		/// </summary>
		public void DrawTexture(Texture2D theTexture)
		{
			if (theTexture == null)
			{
				theTexture = Kernel.ItemSprites.GetTextureEx("Unknown");
			}
			// Unity's bool conversion is false for both null and destroyed textures.
			if (theTexture)
			{
				GUILayout.Box(theTexture, skin.button, GUILayout.ExpandWidth(expand: true), GUILayout.MaxWidth(150f));
			}
		}

		/// <summary>
		/// Draws a label and an editor for theValue, then converts the edited text back to TType;
		/// the type code picks a toggle for bool and a text field for anything else.
		/// </summary>
		public TType Field<TType>(string theName, TType theValue)
		{
			string fieldText = string.Empty;
			// For null the type code is Empty; for types that are not IConvertible it is Object.
			TypeCode theTypeCode = Convert.GetTypeCode(theValue);
			GEBeginIndent();
			GUILayout.Label(theName, skin.label);
			switch (theTypeCode)
			{
			case TypeCode.Boolean:
				fieldText = GUILayout.Toggle((bool)(object)theValue, string.Empty, GUILayout.Width(310f)).ToString();
				break;
			case TypeCode.Double:
				// Doubles and floats are shown to three decimals and the shown text is parsed
				// back, so 1.23456 comes back as 1.235 on the first pass.
				fieldText = GUILayout.TextField(((double)(object)theValue).ToString("0.###"), skin.textField, GUILayout.Width(310f));
				break;
			case TypeCode.Single:
				fieldText = GUILayout.TextField(((float)(object)theValue).ToString("0.###"), skin.textField, GUILayout.Width(310f));
				break;
			default:
				fieldText = GUILayout.TextField(ReferenceEquals(theValue, null) ? string.Empty : theValue.ToString(), skin.textField, GUILayout.Width(310f));
				break;
			}
			GEEndIndent();
			try
			{
				// Spaces are removed before parsing, so the text 1 000 for an int yields 1000.
				TType result = (TType)Convert.ChangeType(fieldText.Trim().Replace(" ", string.Empty), theTypeCode);
				return result;
			}
			catch
			{
				// Text that cannot be converted, such as letters in a number field, leaves the
				// value unchanged for this pass.
				return theValue;
			}
		}

		/// <summary>
		/// Edits Min and Max in one horizontal row through Field; a value that fails to parse keeps
		/// its previous number.
		/// </summary>
		public RangeI DrawRange(string fieldName, RangeI theRange)
		{
			RangeI result = theRange;
			GUILayout.BeginHorizontal();
			result.Min = Field(fieldName + " min", result.Min);
			result.Max = Field(fieldName + " max", result.Max);
			GUILayout.EndHorizontal();
			return result;
		}

		public RangeF DrawRange(string fieldName, RangeF theRange)
		{
			RangeF result = theRange;
			GUILayout.BeginHorizontal();
			result.Min = Field(fieldName + " min", result.Min);
			result.Max = Field(fieldName + " max", result.Max);
			GUILayout.EndHorizontal();
			return result;
		}

		public int ImgPopup(string nameField, GEPopupData dataPopup, bool isIndent = true)
		{
			return ImgPopup(nameField, dataPopup.index, dataPopup.options, isIndent);
		}

		/// <summary>
		/// Draws a button labelled with the current option; clicking it toggles a list of options
		/// in which each option shows its item sprite when one exists, and the chosen index is
		/// returned.
		/// </summary>
		public int ImgPopup(string nameField, int selectedIndex, string[] displayedOptions, bool isIndent = true)
		{
			int index = selectedIndex;
			// Adds at most one slot per call, growing isOpen until it is long enough for this
			// call's popupNumber.
			if (isOpen.Count <= popupNumber + 1)
			{
				isOpen.Add(item: false);
			}
			GUILayout.BeginHorizontal();
			GEIndent(delegate
			{
				if (nameField != string.Empty)
				{
					GUILayout.Label(nameField, skin.label);
				}
				// displayedOptions[index] requires selectedIndex to be a valid index into the
				// options.
				if (GUILayout.Button(displayedOptions[index], skin.button, GUILayout.Width(310f)))
				{
					isOpen[popupNumber] = !isOpen[popupNumber];
				}
				// Stores in windRect a 300x200 rectangle placed 10 pixels right of the button and
				// shifted by the vertical scroll.
				float x = GUILayoutUtility.GetLastRect().x + GUILayoutUtility.GetLastRect().width + 10f;
				float y = GUILayoutUtility.GetLastRect().y + 100f - scrollPos.y + 15f;
				windRect = new Rect(x, y, 300f, 200f);
			});
			GUILayout.EndHorizontal();
			if (isOpen[popupNumber])
			{
				if (isIndent)
				{
					// 30 levels at TAB_SIZE 20 indents the open list by 600 pixels.
					IndentLevel += 30;
				}
				GEIndent(delegate
				{
					scrollPopup = GUILayout.BeginScrollView(scrollPopup, GUILayout.MinHeight(200f));
					int optionIndex = 0;
					string[] options = displayedOptions;
					foreach (string option in options)
					{
						Texture2D texture = null;
						// The option NULL is never looked up as a sprite and is drawn as a plain
						// text button.
						if (option != "NULL")
						{
							texture = Kernel.ItemSprites.GetTextureEx(option);
						}
						if ((bool)texture)
						{
							GUILayout.BeginHorizontal();
							GUILayout.Label(option, skin.label, GUILayout.Width(100f));
							if (GUILayout.Button(texture, skin.button, GUILayout.ExpandWidth(expand: true), GUILayout.MaxWidth(100f)))
							{
								// A pick sets the returned index and closes the list; the caller
								// must store the returned value for the pick to persist.
								index = optionIndex;
								isOpen[popupNumber] = false;
							}
							GUILayout.EndHorizontal();
						}
						else if (GUILayout.Button(option, skin.button, GUILayout.ExpandWidth(expand: true), GUILayout.Width(290f)))
						{
							index = optionIndex;
							isOpen[popupNumber] = false;
						}
						optionIndex++;
					}
					GUILayout.EndScrollView();
				});
				if (isIndent)
				{
					IndentLevel -= 30;
				}
			}
			// Advances the slot counter even when the list was closed, so later popups keep their
			// slots.
			popupNumber++;
			return index;
		}

		/// <summary>
		/// Same open, list and pick flow as ImgPopup but with text-only options; indentSize levels
		/// are added while the list is open, 30 by default.
		/// </summary>
		public int Popup(string nameField, int selectedIndex, string[] displayedOptions, bool isIndent = true, int indentSize = 30)
		{
			int index = selectedIndex;
			if (isOpen.Count <= popupNumber + 1)
			{
				isOpen.Add(item: false);
			}
			GUILayout.BeginHorizontal();
			GEIndent(delegate
			{
				if (nameField != string.Empty)
				{
					GUILayout.Label(nameField, skin.label);
				}
				if (GUILayout.Button(displayedOptions[index], skin.button, GUILayout.Width(310f)))
				{
					isOpen[popupNumber] = !isOpen[popupNumber];
				}
			});
			GUILayout.EndHorizontal();
			if (isOpen[popupNumber])
			{
				if (isIndent)
				{
					IndentLevel += indentSize;
				}
				GEIndent(delegate
				{
					scrollPopup = GUILayout.BeginScrollView(scrollPopup, GUILayout.MinHeight(100f));
					int optionIndex = 0;
					string[] options = displayedOptions;
					foreach (string option in options)
					{
						if (GUILayout.Button(option, skin.button, GUILayout.ExpandWidth(expand: true), GUILayout.Width(290f)))
						{
							index = optionIndex;
							isOpen[popupNumber] = false;
						}
						optionIndex++;
					}
					GUILayout.EndScrollView();
				});
				if (isIndent)
				{
					IndentLevel -= indentSize;
				}
			}
			popupNumber++;
			return index;
		}

		/// <summary>
		/// Shows enum names in a combo box and returns the picked member, or theValue when nothing
		/// valid is picked.
		/// </summary>
		public TEnum FieldEnum<TEnum>(string theFieldName, TEnum theValue, bool theIndent = true)
		{
			Type enumType = typeof(TEnum);
			string[] names = Enum.GetNames(enumType);
			string theString = theValue.ToString();
			// IndexOf already returns -1 when the name is missing, for example a value not
			// declared in the enum; -1 makes the combo box show None.
			int index = Array.IndexOf(names, theString);
			if (index < 0 || index >= names.Length)
			{
				index = -1;
			}
			if (theIndent)
			{
				GEBeginIndent();
			}
			else
			{
				GUILayout.BeginHorizontal();
			}
			if (theFieldName != string.Empty)
			{
				GUILayout.Label(theFieldName, skin.label);
			}
			index = GEComboBox.Draw(ComboBoxLastId++, index, "None", names, skin.button, skin, GUILayout.Width(310f));
			if (theIndent)
			{
				GEEndIndent();
			}
			else
			{
				GUILayout.EndHorizontal();
			}
			// A combo box result below zero means no pick, so the caller's value is returned.
			if (index < 0)
			{
				return theValue;
			}
			TEnum result = theValue;
			try
			{
				result = (TEnum)Enum.Parse(enumType, names[index]);
			}
			catch
			{
				// Enum.Parse failing on the picked name leaves the original value.
				result = theValue;
			}
			return result;
		}

		/// <summary>
		/// Lets the user pick from theValues by showing the parallel theNames, so theNames[i] must
		/// label theValues[i].
		/// </summary>
		public TValue DropDownList<TValue>(string nameField, TValue theValue, TValue[] theValues, string[] theNames, bool theIndent = true) where TValue : IComparable<TValue>
		{
			// Null or empty values draw nothing and return theValue.
			if (theValues == null || theValues.Length == 0)
			{
				return theValue;
			}
			// Lookup uses Equals; a value not in the array starts the combo box on None.
			int index = Array.IndexOf(theValues, theValue);
			if (theIndent)
			{
				GEBeginIndent();
			}
			else
			{
				GUILayout.BeginHorizontal();
			}
			if (nameField != string.Empty)
			{
				GUILayout.Label(nameField, skin.label);
			}
			index = GEComboBox.Draw(ComboBoxLastId++, index, "None", theNames, skin.button, skin, GUILayout.Width(310f));
			if (theIndent)
			{
				GEEndIndent();
			}
			else
			{
				GUILayout.EndHorizontal();
			}
			return (index >= 0) ? theValues[index] : theValue;
		}

		/// <summary>
		/// Draws this editor's entry button, tinted by mainColor if set; pressing it makes
		/// activeEditor draw this editor through DrawEditor.
		/// </summary>
		public virtual void DrawMain(GUIStyle buttonStyle)
		{
			Color chgClr = GUI.color;
			if (mainColor != Color.clear)
			{
				GUI.color = mainColor;
			}
			if (GUILayout.Button(editorName, buttonStyle) && activeEditor != null)
			{
				activeEditor.onDrawEditor = DrawEditor;
			}
			// Restores the tint so later controls are not colored.
			GUI.color = chgClr;
		}

		public virtual void DrawMain()
		{
			Color chgClr = GUI.color;
			if (mainColor != Color.clear)
			{
				GUI.color = mainColor;
			}
			if (GUILayout.Button(editorName) && activeEditor != null)
			{
				activeEditor.onDrawEditor = DrawEditor;
			}
			GUI.color = chgClr;
		}

		public void DrawActiveIDField()
		{
			activeElementID = Field("Active ID", activeElementID);
		}

		/// <summary>
		/// Add appends a new element from the factory; because of else, Remove is not drawn in the
		/// pass where Add was pressed.
		/// </summary>
		public void DrawAddRemoveButton<T>(string elementName, IList<T> arr, ItemFactory<T> theFactory)
		{
			GEBeginIndent();
			if (GUILayout.Button("Add " + elementName, GEMain.buttonsSkin.button))
			{
				AddElement(arr, theFactory());
			}
			else if (GUILayout.Button("Remove", GEMain.buttonsSkin.button))
			{
				// Removal targets the element whose name matches activeElementID, not the last
				// element.
				RemoveElement(arr);
			}
			GEEndIndent();
		}

		public void DrawAddRemoveButton<T>(string elementName, IList<T> arr, T element)
		{
			GEBeginIndent();
			if (GUILayout.Button("Add " + elementName, GEMain.buttonsSkin.button))
			{
				AddElement(arr, element);
			}
			else if (GUILayout.Button("Remove", GEMain.buttonsSkin.button))
			{
				RemoveElement(arr);
			}
			GEEndIndent();
		}

		public void DrawAddRemoveButton(string elementName, Func add, Func remove)
		{
			GEIndent(delegate
			{
				GUILayout.BeginHorizontal();
				if (GUILayout.Button("Add " + elementName, GEMain.buttonsSkin.button))
				{
					add();
				}
				else if (GUILayout.Button("Remove", GEMain.buttonsSkin.button))
				{
					remove();
				}
				GUILayout.EndHorizontal();
			});
		}

		protected virtual void AddElement<T>(IList<T> list, T element)
		{
			list.Add(element);
		}

		/// <summary>
		/// Removes the last element; an empty list is left as it is.
		/// </summary>
		protected virtual void RemoveEndElement<T>(IList<T> list)
		{
			if (list.Count > 0)
			{
				int index = list.Count - 1;
				list.RemoveAt(index);
			}
		}

		/// <summary>
		/// Removes the first element whose public name field equals activeElementID; elements
		/// without such a field are skipped, and no match removes nothing.
		/// </summary>
		protected virtual void RemoveElement<T>(IList<T> list)
		{
			int selElementIndex = -1;
			for (int i = 0; i < list.Count; i++)
			{
				FieldInfo field = list[i].GetType().GetField("name");
				if (!(field == null) && (string)field.GetValue(list[i]) == activeElementID)
				{
					selElementIndex = i;
					break;
				}
			}
			if (selElementIndex > -1)
			{
				list.RemoveAt(selElementIndex);
			}
		}

		/// <summary>
		/// Swaps the element named activeElementID with the one before it and moves the first set
		/// isSelect flag up by one so the highlight follows.
		/// </summary>
		protected virtual void UpElement<T>(IList<T> list)
		{
			int index = -1;
			for (int i = 0; i < list.Count; i++)
			{
				FieldInfo field = list[i].GetType().GetField("name");
				if (!(field == null) && (string)field.GetValue(list[i]) == activeElementID)
				{
					index = i;
					break;
				}
			}
			// Not found (-1) or already first (0): nothing to move.
			if (index <= 0)
			{
				return;
			}
			T cts = list[index - 1];
			list[index - 1] = list[index];
			list[index] = cts;
			for (int j = 1; j < isSelect.Count; j++)
			{
				if (isSelect[j])
				{
					// Flag at 2 moves to 1; the search starts at 1 because slot 0 cannot move up.
					isSelect[j - 1] = true;
					isSelect[j] = false;
					break;
				}
			}
		}

		/// <summary>
		/// Mirror of UpElement: swaps with the next element and moves the first set selection flag
		/// down by one.
		/// </summary>
		protected virtual void DownElement<T>(IList<T> list)
		{
			int index = -1;
			for (int i = 0; i < list.Count; i++)
			{
				FieldInfo field = list[i].GetType().GetField("name");
				if (!(field == null) && (string)field.GetValue(list[i]) == activeElementID)
				{
					index = i;
					break;
				}
			}
			// Not found, or last element, which has no successor.
			if (index < 0 || index >= list.Count - 1)
			{
				return;
			}
			T cts = list[index + 1];
			list[index + 1] = list[index];
			list[index] = cts;
			for (int j = 0; j < isSelect.Count - 1; j++)
			{
				if (isSelect[j])
				{
					isSelect[j + 1] = true;
					isSelect[j] = false;
					break;
				}
			}
		}

		/// <summary>
		/// Index of the first element whose name equals activeElementID, or -1.
		/// </summary>
		protected virtual int GetSelectElementIndex<T>(IList<T> list)
		{
			int result = -1;
			for (int i = 0; i < list.Count; i++)
			{
				FieldInfo field = list[i].GetType().GetField("name");
				if (!(field == null) && (string)field.GetValue(list[i]) == activeElementID)
				{
					result = i;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Draws a toolbar (Add, Clone, Remove, Sort) and then a scrolling list of foldouts, one
		/// per item, drawing an item's body with theItemDrawer when its foldout is open; clicking a
		/// foldout selects that index.
		/// </summary>
		public void DrawIList<TItem, TId>(IList<TItem> theList, ref int theSelectedIndex, ref Vector2 theScrollPos, Action<TItem, int> theItemDrawer, Func<TItem, int, string> theNameResolver = null, Func<TItem> theItemAllocator = null, Action<TItem, TItem> theCopyFunc = null, Func<TId> theUniqueIdGenerator = null, Action<IList<TItem>> theSortFunc = null) where TItem : new()
		{
			GEBeginIndent();
			if (GUILayout.Button("Add", GEMain.buttonsSkin.button))
			{
				// New items come from the allocator if given, otherwise the parameterless
				// constructor; an id is assigned only when a generator is given and the item
				// implements IOwnerId<TId>.
				TItem addedItem = ((theItemAllocator != null) ? theItemAllocator() : new TItem());
				if (theUniqueIdGenerator != null)
				{
					IOwnerId<TId> ownerId = addedItem as IOwnerId<TId>;
					if (ownerId != null)
					{
						ownerId.Id = theUniqueIdGenerator();
					}
				}
				theList.Add(addedItem);
				if (theSortFunc != null)
				{
					theSortFunc(theList);
				}
				// Selection is found again after sorting, since the sort may have moved the new
				// item.
				theSelectedIndex = theList.IndexOf(addedItem);
			}
			if (theCopyFunc != null && theSelectedIndex >= 0 && theSelectedIndex < theList.Count && GUILayout.Button("Clone", GEMain.buttonsSkin.button))
			{
				TItem newItem = ((theItemAllocator != null) ? theItemAllocator() : new TItem());
				if (theUniqueIdGenerator != null)
				{
					IOwnerId<TId> newOwnerId = newItem as IOwnerId<TId>;
					if (newOwnerId != null)
					{
						newOwnerId.Id = theUniqueIdGenerator();
					}
				}
				theList.Add(newItem);
				// Add appends, so theSelectedIndex still points at the source item when it is
				// copied into the new one.
				theCopyFunc(newItem, theList[theSelectedIndex]);
				if (theSortFunc != null)
				{
					theSortFunc(theList);
				}
				theSelectedIndex = theList.IndexOf(newItem);
			}
			if (theSelectedIndex >= 0 && theSelectedIndex < theList.Count)
			{
				string theElementName = $"Remove '{((theNameResolver != null) ? theNameResolver(theList[theSelectedIndex], theSelectedIndex) : theSelectedIndex.ToString())}'";
				if (GUILayout.Button(theElementName, GEMain.buttonsSkin.button))
				{
					// The index is not changed, so after removal it points at the next item, or
					// past the end when the last item was removed; the range checks above and in
					// the list loop handle that.
					theList.RemoveAt(theSelectedIndex);
				}
			}
			if (theSortFunc != null && GUILayout.Button("Sort", GEMain.buttonsSkin.button))
			{
				theSortFunc(theList);
			}
			GEEndIndent();
			// MinHeight 300 keeps the list visible even when empty, while MaxHeight int.MaxValue
			// lets it grow.
			theScrollPos = GUILayout.BeginScrollView(theScrollPos, GUILayout.MaxHeight(int.MaxValue), GUILayout.MinHeight(300f));
			for (int i = 0; i < theList.Count; i++)
			{
				TItem item = theList[i];
				// Null entries are skipped but keep their index, so later items keep their labels
				// and fold keys.
				if (item == null)
				{
					continue;
				}
				IndentLevel++;
				Color original = GUI.color;
				bool isSelected = theSelectedIndex == i;
				GUI.color = (isSelected ? Color.yellow : original);
				string label = ((theNameResolver != null) ? theNameResolver(item, i) : i.ToString());
				// Fold state is keyed by the index alone, so it stays with the position, not the
				// item, when items are sorted or removed.
				if (Foldout(label, i.ToString(), out var theVisible))
				{
					theSelectedIndex = i;
				}
				GUI.color = original;
				if (theVisible)
				{
					IndentLevel++;
					theItemDrawer(item, i);
					IndentLevel--;
				}
				IndentLevel--;
			}
			GUILayout.EndScrollView();
		}

		/// <summary>
		/// Same toolbar and foldout list as the other DrawIList, without scrolling; addAction and
		/// rmAction, when given, take over adding and removing.
		/// </summary>
		public void DrawIList<TItem, TId>(IList<TItem> theList, ref int theSelectedIndex, Action<TItem, int> theItemDrawer, Func<TItem, int, string> theNameResolver = null, string theFolderPrefix = null, Func<TItem> theItemAllocator = null, Action<TItem, TItem> theCopyFunc = null, Func<TId> theUniqueIdGenerator = null, Action<IList<TItem>> theSortFunc = null, Action<TItem> addAction = null, Action<int> rmAction = null) where TItem : new()
		{
			GEBeginIndent();
			if (GUILayout.Button("Add", GEMain.buttonsSkin.button))
			{
				TItem addedItem = ((theItemAllocator != null) ? theItemAllocator() : new TItem());
				if (theUniqueIdGenerator != null)
				{
					IOwnerId<TId> ownerId = addedItem as IOwnerId<TId>;
					if (ownerId != null)
					{
						ownerId.Id = theUniqueIdGenerator();
					}
				}
				if (addAction == null)
				{
					theList.Add(addedItem);
					if (theSortFunc != null)
					{
						theSortFunc(theList);
					}
					theSelectedIndex = theList.IndexOf(addedItem);
				}
				else
				{
					// With addAction the item is handed over instead: it is not added, sorted or
					// selected here.
					addAction(addedItem);
				}
			}
			if (theCopyFunc != null && theSelectedIndex >= 0 && theSelectedIndex < theList.Count && GUILayout.Button("Clone", GEMain.buttonsSkin.button))
			{
				TItem newItem = ((theItemAllocator != null) ? theItemAllocator() : new TItem());
				if (theUniqueIdGenerator != null)
				{
					IOwnerId<TId> newOwnerId = newItem as IOwnerId<TId>;
					if (newOwnerId != null)
					{
						newOwnerId.Id = theUniqueIdGenerator();
					}
				}
				theList.Add(newItem);
				theCopyFunc(newItem, theList[theSelectedIndex]);
				if (theSortFunc != null)
				{
					theSortFunc(theList);
				}
				theSelectedIndex = theList.IndexOf(newItem);
			}
			if (theSelectedIndex >= 0 && theSelectedIndex < theList.Count)
			{
				string theElementName = $"Remove '{((theNameResolver != null) ? theNameResolver(theList[theSelectedIndex], theSelectedIndex) : theSelectedIndex.ToString())}'";
				if (GUILayout.Button(theElementName, GEMain.buttonsSkin.button))
				{
					if (rmAction == null)
					{
						theList.RemoveAt(theSelectedIndex);
					}
					else
					{
						rmAction(theSelectedIndex);
					}
				}
			}
			if (theSortFunc != null && GUILayout.Button("Sort", GEMain.buttonsSkin.button))
			{
				theSortFunc(theList);
			}
			GEEndIndent();
			// Fold keys are the prefix plus the index, so with prefix Item index 3 uses Item3; the
			// type name is the default prefix.
			if (string.IsNullOrEmpty(theFolderPrefix))
			{
				theFolderPrefix = typeof(TItem).Name;
			}
			GUILayout.BeginVertical();
			for (int i = 0; i < theList.Count; i++)
			{
				TItem item = theList[i];
				if (item == null)
				{
					continue;
				}
				IndentLevel++;
				Color original = GUI.color;
				bool isSelected = theSelectedIndex == i;
				GUI.color = (isSelected ? Color.yellow : original);
				string label = ((theNameResolver != null) ? theNameResolver(item, i) : i.ToString());
				if (Foldout(label, theFolderPrefix + i, out var theVisible))
				{
					theSelectedIndex = i;
				}
				GUI.color = original;
				if (theVisible)
				{
					IndentLevel++;
					theItemDrawer(item, i);
					IndentLevel--;
				}
				IndentLevel--;
			}
			GUILayout.EndVertical();
		}

		/// <summary>
		/// Edits a list of simple values in place: each open row shows a Field for its value and
		/// writes the result back into the list.
		/// </summary>
		public void DrawIList<TItem>(IList<TItem> theList, string theElementName, string theElementKey, TItem theDefaultValue, ref int theSelectedIndex)
		{
			GEBeginIndent();
			if (GUILayout.Button("Add", GEMain.buttonsSkin.button))
			{
				TItem newItem = theDefaultValue;
				theList.Add(newItem);
				// IndexOf finds the first equal value, so adding 0 to [5, 0] gives [5, 0, 0] and
				// selects index 1, not the new item.
				theSelectedIndex = theList.IndexOf(newItem);
			}
			if (theSelectedIndex >= 0 && theSelectedIndex < theList.Count && GUILayout.Button("Clone", GEMain.buttonsSkin.button))
			{
				TItem item = theList[theSelectedIndex];
				// Clone appends the same value; by the same IndexOf rule the selection stays on
				// the first equal entry.
				theList.Add(item);
				theSelectedIndex = theList.IndexOf(item);
			}
			if (theSelectedIndex >= 0 && theSelectedIndex < theList.Count)
			{
				string theName = $"Remove '{theList[theSelectedIndex]}' at {theSelectedIndex}";
				if (GUILayout.Button(theName, GEMain.buttonsSkin.button))
				{
					theList.RemoveAt(theSelectedIndex);
				}
			}
			GEEndIndent();
			theElementKey = (string.IsNullOrEmpty(theElementKey) ? typeof(TItem).Name : theElementKey);
			GUILayout.BeginVertical();
			for (int i = 0; i < theList.Count; i++)
			{
				IndentLevel++;
				Color original = GUI.color;
				bool isSelected = theSelectedIndex == i;
				GUI.color = (isSelected ? Color.yellow : original);
				TItem item = theList[i];
				// Label shows name, index and value, for example Speed[2] = 4.
				string label = theElementName + "[" + i + "] = " + item;
				if (Foldout(label, theElementKey + i, out var theVisible))
				{
					theSelectedIndex = i;
				}
				GUI.color = original;
				if (theVisible)
				{
					IndentLevel++;
					theList[i] = Field(theElementName, item);
					IndentLevel--;
				}
				IndentLevel--;
			}
			GUILayout.EndVertical();
		}

		/// <summary>
		/// Empty here; DrawMain passes it to the host as what to draw when this editor's button is
		/// pressed.
		/// </summary>
		public virtual void DrawEditor()
		{
		}

		public virtual void Save()
		{
		}

		/// <summary>
		/// A null name and an unknown name both read as folded.
		/// </summary>
		public bool IsFoloutVisible(string theFolderName)
		{
			if (theFolderName == null)
			{
				return false;
			}
			mFolouts.TryGetValue(theFolderName, out var result);
			return result;
		}

		/// <summary>
		/// A null name is ignored; otherwise the value is stored, replacing any earlier value for
		/// that name.
		/// </summary>
		public void SetFoloutVisibility(string theFolderName, bool theValue)
		{
			if (theFolderName != null)
			{
				if (mFolouts.ContainsKey(theFolderName))
				{
					mFolouts[theFolderName] = theValue;
				}
				else
				{
					mFolouts.Add(theFolderName, theValue);
				}
			}
		}
	}
}
