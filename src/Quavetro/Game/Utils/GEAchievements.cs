/*
 * Editor node that shows each achievement from the game balance as an editable field labeled by
 * its type, and passes Load and Save through to the achievement settings.
 */
using Quavetro.Game.Items;
using Quavetro.Game.Settings;
using Engine.Attributes;
using Engine.Collections;
using Engine.Common;
using Engine.Storage.Collections;
using UnityEngine;
using Array = Engine.Storage.Collections.Array;
using Checksum = Engine.Storage.Cryptography.Checksum;

namespace Quavetro.Game.Utils
{
	// Game editor achievments node
	public class GEAchievments : GEEditor
	{
		// Achievments
		private AchievmentSettings mAchievmentData;

        public GEAchievments(string name) : base(name)
        {
			// Only the reference held at construction is used, so later draws, loads and saves all
			// act on that one settings object.
			mAchievmentData = Kernel.GameBalance.Achievments;
		}

		public override void DrawUI () 
		{
			base.DrawUI();

			foreach (var skill in mAchievmentData.data.Achievments)
            {            
				DrawAchievment(skill.Value);
			}         
		}

		private void DrawAchievment (AchievmentData achievment) 
		{
			// Field returns the edited value, which is written straight back into the achievement.
			achievment.value = Field (achievment.type.ToString(), achievment.value);
		}

		#region IExplorerNode Members

        public override void Load()
        {
			mAchievmentData.Load();
		}

        public override void Save()
        {
			mAchievmentData.Save();
		}

        #endregion
    }
} // namespace Quavetro.Game.Utils
