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
using Quavetro.Game.UI;
using Quavetro.Game.UI.Forms;
using Quavetro.Game.UI.Message;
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
			Assert.DoesNotContain("[Exception]", Game.Log);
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

		// J118, J120, J121, J123, J152: the team's story tells its task after its delay: a journal record and a letter in the mail;
		// the letter's Complete gives the task's prize for its items, the record is completed and the story goes on to its message, closed by the form's Close hot key
		[Fact]
		public void MailTaskIsCompletedAndTheStoryGoesOn()
		{
			StoryTeller aTeller = Game.Player.Team.StoryLine.FindTeller("ID_7001");
			Hours(3);
			Record aRecord = Game.Player.Team.Journal.FindRecord("ID_8001");
			Assert.Equal(60, aRecord.Duration);
			MessageForm aLetter = Letter("ID_8001");
			// the letter in words: the task's title, its text with the request and the prize
			Assert.Equal("The team's task", aLetter.Text);
			Assert.Equal("Bring 2 x Berries. Reward: 50 coins and 1 x Sword.", Game.Field<TaskPanel>(aLetter, "mTaskPanel").Text);

			int aMoney = Game.Player.Money;
			int aBerries = Game.Player.GetItemCount("ID_20");
			Game.Feed("click Message/Complete", "wait 2");
			Assert.Equal(aMoney + 50, Game.Player.Money);
			Assert.Equal(aBerries - 2, Game.Player.GetItemCount("ID_20"));
			Assert.Equal(RequestState.Complete, aRecord.State);
			Assert.Equal(1u, aTeller.KeyEventId);

			Hours(1);
			Letter("ID_8002");
			Game.Feed("action Close", "wait 2");
			Assert.False(MessageForm.IsActive());
		}

		// J119, J149, J150: the team's ultimatum (ID_7002, started with the game) comes a day on, after the team's task completed and its message, its letter
		// in time (in words); left undone it expires on the journal's timer (a minute of play) and its sanction, a drought, falls on the land:
		// the hero gets the drought's effect, the scene's colour grading fades to the drought's tint; the drought ends after its hours,
		// the effect stops and the tint fades away
		[Fact]
		public void ExpiredUltimatumBringsItsDrought()
		{
			Hours(3);
			Letter("ID_8001");
			Game.Feed("click Message/Complete", "wait 2");
			Hours(21);
			Assert.NotNull(Game.Player.Team.Journal.FindRecord("ID_8003"));
			Letter("ID_8002");
			Game.Feed("click Message/Close", "wait 2");
			MessageForm aLetter = Letter("ID_8003");
			Assert.Equal("Ultimatum: drought", aLetter.Text);
			UltimatumPanel aPanel = Game.Field<UltimatumPanel>(aLetter, "mUltimatumPanel");
			Assert.Equal("Bring 3 x Wolf pelt in time, or a drought will fall on your land.", aPanel.Text);
			// its timer counts its own minute down, the letters before it done
			TMPro.TextMeshProUGUI aTimer = aPanel.transform.Find("Timer").GetComponent<TMPro.TextMeshProUGUI>();
			string aStart = aTimer.text;
			Assert.Matches("^00:[0-5][0-9]$", aStart);
			Game.Feed("wait 120");
			Assert.True(string.CompareOrdinal(aTimer.text, aStart) < 0, aTimer.text + " after " + aStart);
			// the second it turns, it shows the ultimatum's own record
			string aShown = aTimer.text;
			Game.Until(() => aTimer.text != aShown, "the timer's next second", 60);
			Assert.Equal(Game.Player.Team.Journal.FindRecord("ID_8003").RemainingTimeText, aTimer.text);
			Assert.False(Kernel.GameSession.Lands.Get(Game.Player.HomeLand).Drought);
			Game.Feed("click Message/Close", "wait 2");
			Game.Until(() => Kernel.GameSession.Lands.Get(Game.Player.HomeLand).Drought, "the ultimatum's drought", 3600);
			Assert.NotNull(Game.Player.Effects.FindLast("DROUGHT"));
			Colorful.ShadowsMidtonesHighlights aGrading = Engine.DContainer.ResolveNamed<UnityEngine.Camera>("SceneCamera").GetComponent<Colorful.ShadowsMidtonesHighlights>();
			Game.Feed("wait 360");
			Assert.True(aGrading.Shadows.b < 0.9f);

			Hours(Kernel.GameBalance.Lands.Get((ushort)Game.Player.HomeLand).DroughtDuration + 1);
			Assert.False(Kernel.GameSession.Lands.Get(Game.Player.HomeLand).Drought);
			Assert.Null(Game.Player.Effects.FindLast("DROUGHT"));
			// on into the next day's light (the night grades with its own blue)
			Hours((int)(Kernel.GameSession.GameTimer.HourCount - Kernel.GameSession.GameTimer.DayHour) + 2);
			Game.Feed("wait 360");
			Assert.Equal(1.0f, aGrading.Shadows.b, 2);
		}

		// J119, J121: the ultimatum met: the hero has its 3 wolf pelts (his hunt's) when its letter comes; the letter's Complete takes them
		// and completes it, and no drought falls when its minute is over
		[Fact]
		public void MetUltimatumBringsNoDrought()
		{
			Game.Player.Inventory.AddItemToBags("ID_36", 3);
			Hours(24);
			Letter("ID_8001");
			Game.Feed("click Message/Close", "wait 2");
			Letter("ID_8003");
			Game.Feed("click Message/Complete", "wait 3700");
			Assert.Equal(RequestState.Complete, Game.Player.Team.Journal.FindRecord("ID_8003").State);
			Assert.Equal(0, Game.Player.GetItemCount("ID_36"));
			Assert.False(Kernel.GameSession.Lands.Get(Game.Player.HomeLand).Drought);
		}

		// J122: the beggar of Siberia's fauna (troop ID_6006, at x -5), whose story waits: the hero walks to him and talks with the Use key:
		// his task is a record in the team's journal and the quest dialog; then he has none
		[Fact]
		public void NpcGivesHisTaskOnTalk()
		{
			Game.Feed(ToTheBeggar);
			Letter("ID_8004");
			Assert.NotNull(Game.Player.Team.Journal.FindRecord("ID_8004"));
			Game.Feed("click Message/Close", "wait 2", "action Use 1", "wait 120");
			Assert.Null(Kernel.FormManager.Get<MessageForm>());
		}

		/** Left to the beggar at x -5, the Use key at him. */
		private static readonly string[] ToTheBeggar = { "action MoveLeft 1.1", "wait 100", "action Use 1", "wait 120" };

		// J122: by day on his land the hero walks into the raven's stick while his story RAVEN waits (its hour passed): the raven flies in and sits;
		// Use at him gives the task: a record in the hero's journal and the quest dialog
		[Fact]
		public void RavenSitsAndGivesHisTask()
		{
			Hours(1);
			Game.Feed("place RavenStickBehaviour 3 0 RavenStick", "set BoxCollider2D.isTrigger = true", "set Raven: SkeletonAnimation", "set Raven: BoxCollider2D",
				"set Raven: GameObject.tag = use", "set Raven: GameObject.layer = 9", "set Raven: RavenBehaviour", "set Raven: RavenBehaviour.homePosition = ..",
				"wait 5", "action MoveRight 0.6", "wait 3000");
			RavenBehaviour aRaven = GameObject.Find("RavenStick").GetComponentInChildren<RavenBehaviour>(true);
			Assert.Equal(RavenBehaviour.State.Sit, aRaven.CurrentState);
			Game.Feed("action Use 1", "wait 60");
			Letter("ID_8005");
			Assert.NotNull(Game.Player.Journal.FindRecord("ID_8005"));
		}

		// J125: the team has found the beggar's 21 fragments; the scene's portal that lacks only the last awakes the hell: the land's wolf troop dies
		// and the hell's troop ID_6002 rises (x -20), whose skeleton, killed by the held Attack, leaves the last fragment (ID_947); picked up and
		// brought into the portal, it is taken: assembled, the portal opens, and its opening leads the hero to Asgard
		[Fact]
		public void HellGivesTheLastFragmentAndThePortalOpens()
		{
			OtherFragmentsFound();
			Game.Feed(Portal(-12.0f));
			Game.Feed("wait 600");
			Assert.Contains("AwakeHell", Game.Log);
			Game.Feed(World.WolfFight);
			Game.Feed("wait 700", "action Pickup 0.5", "wait 60");
			Assert.Equal(1, Game.Player.GetItemCount("ID_947"));
			Game.Feed("action MoveRight 0.5", "wait 200");
			Game.Until(() => Game.Player.Team.IsPortalAssembled, "the portal assembled", 300);
			Assert.Equal(0, Game.Player.GetItemCount("ID_947"));
			Game.LoadScene(Locations.GetSceneName(Location.Asgard), true);
			Assert.Equal(Team.AsgardPortalState.Finished, Game.Player.Team.PortalState);
			Assert.Contains("Add to achievment ID_6034", Game.Log);
		}

		/// <summary>The team has found the portal's fragments but the last (ID_947), the beggar's 21 (his tasks' prizes).</summary>
		internal static void OtherFragmentsFound()
		{
			for (int i = 926; i <= 946; i++)
			{
				Game.Player.Team.ActivatePortalFragment("ID_" + i, false);
			}
		}

		/// <summary>The scene's Asgard portal at theX (README "Travel, story and other jobs"): its fragments' places, its assembled and
		/// opening parts; the opening's area leads through.</summary>
		internal static string[] Portal(float theX)
		{
			List<string> aLines = new List<string> { "place AsgardPortal " + theX + " 0 Portal", "set BoxCollider2D.isTrigger = true",
				"set Opening: BoxCollider2D.isTrigger = true", "set Opening: Transform.localPosition = 0, 0", "set Opening: TriggerArea.mCollisionLayer = Default",
				"set Opening: TriggerArea.mEnterComponentEvent = .. AsgardPortal.GoToAsgard", "set AsgardPortal.portalOpening[0] = Opening",
				"set Assembled:", "set AsgardPortal.portalAssembled[0] = Assembled" };
			for (int i = 926; i <= 947; i++)
			{
				aLines.Add("set Fragment" + i + ": AsgardPortalFragment.itemId = ID_" + i);
			}
			return aLines.ToArray();
		}
	}
}
