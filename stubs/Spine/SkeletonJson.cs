// Stand-in for Spine.SkeletonJson (Spine runtime): reads a skeleton's JSON export ("bones", "events", "animations"):
// the bones by name with their parent and setup position, the events, and each animation with its event keys; an
// animation lasts until its last key, as in the runtime. Slots, skins, attachments and the other timelines are art
// that nothing here draws: their keys only count for the duration.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Spine
{
	public class SkeletonJson
	{
		public SkeletonData ReadSkeletonData(TextReader theReader)
		{
			if (theReader == null)
				throw new ArgumentNullException("theReader", "reader cannot be null.");
			SkeletonData aData = new SkeletonData();
			using (JsonDocument aDocument = JsonDocument.Parse(theReader.ReadToEnd()))
			{
				JsonElement aRoot = aDocument.RootElement;
				JsonElement aList;
				if (aRoot.TryGetProperty("bones", out aList))
				{
					foreach (JsonElement aBone in aList.EnumerateArray())
						aData.Bones.Add(ReadBone(aData, aBone));
				}
				Dictionary<string, EventData> aEvents = new Dictionary<string, EventData>();
				if (aRoot.TryGetProperty("events", out aList))
				{
					foreach (JsonProperty aEvent in aList.EnumerateObject())
						aEvents[aEvent.Name] = new EventData(aEvent.Name);
				}
				if (aRoot.TryGetProperty("animations", out aList))
				{
					foreach (JsonProperty aAnimation in aList.EnumerateObject())
						aData.Animations.Add(ReadAnimation(aAnimation.Name, aAnimation.Value, aEvents));
				}
			}
			return aData;
		}

		private static BoneData ReadBone(SkeletonData theData, JsonElement theBone)
		{
			BoneData aParent = null;
			JsonElement aValue;
			if (theBone.TryGetProperty("parent", out aValue))
			{
				aParent = theData.Bones.Find(theOther => theOther.Name == aValue.GetString());
				if (aParent == null)
					throw new Exception("Parent bone not found: " + aValue.GetString());
			}
			BoneData aBone = new BoneData(theData.Bones.Count, theBone.GetProperty("name").GetString(), aParent);
			aBone.X = Number(theBone, "x");
			aBone.Y = Number(theBone, "y");
			return aBone;
		}

		private static Animation ReadAnimation(string theName, JsonElement theAnimation, Dictionary<string, EventData> theEvents)
		{
			ExposedList<Timeline> aTimelines = new ExposedList<Timeline>();
			JsonElement aKeys;
			if (theAnimation.TryGetProperty("events", out aKeys))
			{
				EventTimeline aTimeline = new EventTimeline(aKeys.GetArrayLength());
				int aFrame = 0;
				foreach (JsonElement aKey in aKeys.EnumerateArray())
				{
					string aEventName = aKey.GetProperty("name").GetString();
					EventData aEventData;
					if (!theEvents.TryGetValue(aEventName, out aEventData))
						throw new Exception("Event not found: " + aEventName);
					aTimeline.SetFrame(aFrame++, new Event(Number(aKey, "time"), aEventData));
				}
				aTimelines.Add(aTimeline);
			}
			return new Animation(theName, aTimelines, LastTime(theAnimation));
		}

		// The latest "time" of any key under theElement
		private static float LastTime(JsonElement theElement)
		{
			float aLast = 0f;
			if (theElement.ValueKind == JsonValueKind.Object)
			{
				foreach (JsonProperty aMember in theElement.EnumerateObject())
				{
					aLast = Math.Max(aLast, aMember.Name == "time" && aMember.Value.ValueKind == JsonValueKind.Number ? aMember.Value.GetSingle() : LastTime(aMember.Value));
				}
			}
			else if (theElement.ValueKind == JsonValueKind.Array)
			{
				foreach (JsonElement aItem in theElement.EnumerateArray())
					aLast = Math.Max(aLast, LastTime(aItem));
			}
			return aLast;
		}

		private static float Number(JsonElement theObject, string theName)
		{
			JsonElement aValue;
			return theObject.TryGetProperty(theName, out aValue) ? aValue.GetSingle() : 0f;
		}
	}
}
