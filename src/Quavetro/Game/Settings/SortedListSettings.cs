/*
 * An abstract base for settings kept as a sorted list of DataBlock items that carry their own id
 * and can be compared. Each subclass sets FileName and supplies its id rules. Load and Save
 * combine FolderPath with FileName and open the stream through the virtual OpenRead or OpenWrite.
 * They skip the work when the stream is null.
 */
using System;
using System.IO;
using Engine.Storage.Collections;
using Engine.Storage;
using Engine.Common;
using Engine.IO;

namespace Quavetro.Game.Settings
{
	public abstract class SortedListSettings<TItemId, TItem> : SortedList<TItemId, TItem>, ISettings where TItem : DataBlock, IComparable<TItem>, IOwnerId<TItemId>, new()
	{
		string mFolderPath = string.Empty;
		public string FileName;

		public string FolderPath {
			get { return mFolderPath; }
			set { mFolderPath = value; }
		}

		protected SortedListSettings() : base(false) {
		}

		public virtual Stream OpenRead(string thePath)
		{
			return FileManager.OpenRead (thePath);
		}

		public virtual Stream OpenWrite(string thePath)
		{
			return FileManager.OpenWrite (thePath);
		}

		public virtual void Load()
		{
			string path = PathEx.Combine (mFolderPath, FileName);
			var stream = OpenRead (path);
			if (stream == null)
				return;

			using (StreamReader sr = new StreamReader(stream)) {
				Load(sr);
				sr.Close();
			}
		}
		
		public virtual void Save()
		{
			string path = PathEx.Combine (mFolderPath, FileName);
			var stream = OpenWrite (path);
			if (stream == null)
				return;

			using (StreamWriter sw = new StreamWriter(stream)) {
				Save(sw);
				sw.Close();
			}
		}
	}
}
