using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Quavetro.Game.Base;
using Quavetro.Game.Entities;
using Quavetro.Game.Teams;
using Quavetro.Game.Journals;
using Quavetro.Game.Settings;
using Quavetro.Game.Stories;
using Quavetro.Game.UI.Forms;
using Tests.Support;
using Record = Quavetro.Game.Journals.Record;

namespace Tests.World
{
	using Kernel = Quavetro.Game.Kernel;

	// Stories, journals, mail and the team's tasks: the balance's team story (ID_7001: a task, then a message); the team's Asgard portal
	[Collection("EngineHost")]
	public class StoryTests : IDisposable
	{
		public StoryTests()
		{
			World.Start();
		}

		public void Dispose()
		{
			Game.Shutdown();
		}

		private static void Hours(int theHours)
		{
			for (int i = 0; i < theHours; i++)
			{
				Kernel.GameSession.GameTimer.Update(Kernel.GameSession.GameTimer.HourLength);
				Game.Frames(3);
			}
		}

		// The letter the mail box shows in the message form (every 5 s)
		private static MessageForm Letter(string theMessageId)
		{
			Game.Until(() => Kernel.FormManager.Get<MessageForm>() != null && Kernel.FormManager.TopForm == Kernel.FormManager.Get<MessageForm>().gameObject, "the letter " + theMessageId, 600);
			MessageForm aForm = Kernel.FormManager.Get<MessageForm>();
			Assert.Equal(theMessageId, aForm.Message.Id);
			return aForm;
		}

		// J118, J119, J123, J121, J120: the team's story tells its task after its delay: a journal record and a letter;
		// the letter is read in the message form, its task completed for the prize, and the story goes on to its message
		[Fact]
		public void MailTaskIsCompletedAndTheStoryGoesOn()
		{
			StoryTeller aTeller = Game.Player.Team.StoryLine.FindTeller("ID_7001");
			Assert.True(aTeller.Run);
			Assert.False(Game.Player.Team.StoryLine.FindTeller("ID_7002").Run);

			Hours(3);
			Record aRecord = Game.Player.Team.Journal.FindRecord("ID_8001");
			Assert.NotNull(aRecord);
			Assert.Equal(60, aRecord.Duration);
			MessageForm aForm = Letter("ID_8001");

			int aMoney = Game.Player.Money;
			int aBerries = Game.Player.GetItemCount("ID_20");
			int aSwords = Game.Player.GetItemCount("ID_600");
			Assert.True(aBerries >= 2);
			aForm.PressComplete();
			Game.Frames(2);

			Assert.Equal(aMoney + 50, Game.Player.Money);
			Assert.Equal(aBerries - 2, Game.Player.GetItemCount("ID_20"));
			Assert.Equal(aSwords + 1, Game.Player.GetItemCount("ID_600"));
			Assert.Equal(RequestState.Complete, aRecord.State);
			Assert.Equal(1u, aTeller.KeyEventId);

			Hours(1);
			Letter("ID_8002").PressClose();
		}

		// J119, J120, J149: an ultimatum left undone expires on the journal's timer (seconds of play) and its sanction, a drought, falls on the land
		[Fact]
		public void ExpiredUltimatumBringsItsDrought()
		{
			Game.Player.Team.StoryLine.FindTeller("ID_7002").Start();
			Hours(1);
			Record aRecord = Game.Player.Team.Journal.FindRecord("ID_8003");
			Assert.NotNull(aRecord);
			Assert.False(Kernel.GameSession.Lands.Get(Game.Player.HomeLand).Drought);

			Game.Frames(3 * 60);

			Assert.True(Kernel.GameSession.Lands.Get(Game.Player.HomeLand).Drought);
		}

		// J122: talking to the NPC whose story waits gives its task: a record in the team's journal and the quest dialog; then he has none
		[Fact]
		public void NpcGivesHisTaskOnTalk()
		{
			Quavetro.Game.Fauna.Troop aTroop = Kernel.GameSession.Fauna.CreateTemporaryTroop(Game.Player.Location, new UnityEngine.Vector2(2.0f, 0.0f), "ID_7003", 1, Quavetro.Game.Fauna.FaunaManager.TempTroopID);
			Quavetro.Game.Fauna.Creature aBeggar = aTroop.GetCreature(0);
			Game.Until(() => aBeggar.Instatiated, "the beggar in the scene");
			Quavetro.Game.Fauna.NpcTrigger aTrigger = aBeggar.GameObject.GetComponentInChildren<Quavetro.Game.Fauna.NpcTrigger>();
			Assert.True(aTrigger.IsMessage());

			Assert.True(aTrigger.Talk());
			Game.Frames(2);

			Assert.NotNull(Game.Player.Team.Journal.FindRecord("ID_8004"));
			Assert.Equal("ID_8004", Kernel.FormManager.Get<MessageForm>().Message.Id);
			Assert.False(aTrigger.IsMessage());
			Assert.False(aTrigger.Talk());
		}

		// J125: the hero brings the portal's fragments into its area: they are placed, the assembled portal opens; through it, Asgard
		[Fact]
		public void FragmentsOpenTheAsgardPortal()
		{
			GameObject aObject = new GameObject("AsgardPortal");
			aObject.SetActive(false);
			aObject.transform.position = new Vector3(10.0f, 0.0f, 0.0f);
			aObject.AddComponent<BoxCollider2D>().isTrigger = true;
			AsgardPortal aPortal = aObject.AddComponent<AsgardPortal>();
			GameObject anOpening = new GameObject("Opening");
			anOpening.transform.SetParent(aObject.transform);
			Game.SetField(aPortal, "portalOpening", new List<Transform> { anOpening.transform });
			Game.SetField(aPortal, "portalAssembled", new List<Transform>());
			for (int i = 926; i <= 947; i++)
			{
				GameObject aFragment = new GameObject("Fragment_" + i);
				aFragment.transform.SetParent(aObject.transform);
				Game.SetField(aFragment.AddComponent<AsgardPortalFragment>(), "itemId", "ID_" + i);
				Game.Player.GivePrize("ID_" + i, 1, 0);
			}
			aObject.SetActive(true);
			Game.Frames(2);
			Assert.Equal(Team.PortalFragmentCountMax, aPortal.FragmentCount);
			Assert.False(anOpening.activeSelf);

			Game.Player.GameObject.transform.position = aObject.transform.position;
			Game.Frames(2);
			Assert.True(Game.Player.Team.IsPortalAssembled);
			Assert.Equal(0, Game.Player.GetItemCount("ID_926"));
			Game.Frames(150);
			Assert.True(anOpening.activeSelf);

			aPortal.GoToAsgard();
			Game.LoadScene(Locations.GetSceneName(Location.Asgard));
			Assert.Equal(Team.AsgardPortalState.Finished, Game.Player.Team.PortalState);
			Assert.Contains("Add to achievment ID_6034", Game.Log);
			Assert.Contains("Add to achievment ID_6035", Game.Log);
		}
	}
}
