// Stand-in for Spine.Unity SkeletonDataAsset, SkeletonRenderer, SkeletonAnimation, SkeletonGraphic and [SpineAnimation] (spine-unity runtime).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine.Unity
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
	public class SpineAnimation : Attribute
	{
		public SpineAnimation(string theStartsWith = "", string theDataField = "")
		{
			startsWith = theStartsWith;
			dataField = theDataField;
		}

		public string startsWith;
		public string dataField;
	}

	// Its SkeletonData is read from the skeleton's JSON export (skeletonJSON, a TextAsset); without one it starts
	// empty. Either way animations the data lacks are learnt (one second long) as they are asked for.
	public class SkeletonDataAsset : ScriptableObject
	{
		public TextAsset skeletonJSON;
		public float defaultMix;

		[NonSerialized]
		private SkeletonData mSkeletonData;

		public SkeletonData GetSkeletonData(bool theQuiet)
		{
			if (mSkeletonData == null)
			{
				mSkeletonData = skeletonJSON != null ? new SkeletonJson().ReadSkeletonData(new System.IO.StringReader(skeletonJSON.text)) : new SkeletonData();
				mSkeletonData.Name = name;
			}
			return mSkeletonData;
		}
	}

	[RequireComponent(typeof(MeshRenderer))]
	public class SkeletonRenderer : MonoBehaviour
	{
		public SkeletonDataAsset skeletonDataAsset;

		[NonSerialized]
		protected bool mValid;
		[NonSerialized]
		protected SkeletonData mSkeletonData;
		[NonSerialized]
		private Skeleton mSkeleton;
		[NonSerialized]
		private readonly Dictionary<int, Material> mCustomMaterials = new Dictionary<int, Material>();

		public Skeleton skeleton { get { Initialize(false); return mSkeleton; } }
		public Skeleton Skeleton { get { Initialize(false); return mSkeleton; } }

		// Builds the skeleton from the data asset (an empty SkeletonData when none is set).
		public virtual void Initialize(bool theOverwrite)
		{
			if (mValid && !theOverwrite)
				return;
			mSkeletonData = skeletonDataAsset != null ? skeletonDataAsset.GetSkeletonData(false) : (mSkeletonData ?? new SkeletonData());
			mSkeleton = new Skeleton(mSkeletonData);
			mValid = true;
		}

		public virtual void Awake()
		{
			Initialize(false);
		}

		public virtual void LateUpdate()
		{
			if (mValid)
				mSkeleton.UpdateWorldTransform();
		}

		// Project additions to the runtime: a per-submesh material made from a custom shader.
		public Material SetCustomShader(int theIndex, Shader theShader)
		{
			Material aMaterial = new Material(theShader);
			mCustomMaterials[theIndex] = aMaterial;
			return aMaterial;
		}

		public Material GetCustomMaterial(int theIndex)
		{
			Material aMaterial;
			return mCustomMaterials.TryGetValue(theIndex, out aMaterial) ? aMaterial : null;
		}

		public void RestoreDefaultMatterial(int theIndex)
		{
			mCustomMaterials.Remove(theIndex);
		}
	}

	// Advances its AnimationState every frame by Time.deltaTime * timeScale.
	public class SkeletonAnimation : SkeletonRenderer
	{
		public float timeScale = 1f;
		public bool loop;

		[SerializeField]
		private string _animationName;

		[NonSerialized]
		private Spine.AnimationState mState;

		public Spine.AnimationState state { get { Initialize(false); return mState; } }
		public Spine.AnimationState AnimationState { get { Initialize(false); return mState; } }

		public string AnimationName
		{
			get
			{
				TrackEntry aEntry = state.GetCurrent(0);
				return aEntry == null ? null : aEntry.Animation.Name;
			}
			set
			{
				_animationName = value;
				if (string.IsNullOrEmpty(value))
					state.ClearTrack(0);
				else
					state.SetAnimation(0, value, loop);
			}
		}

		public override void Initialize(bool theOverwrite)
		{
			if (mValid && !theOverwrite)
				return;
			base.Initialize(theOverwrite);
			AnimationStateData aData = new AnimationStateData(mSkeletonData);
			aData.DefaultMix = skeletonDataAsset != null ? skeletonDataAsset.defaultMix : 0f;
			mState = new Spine.AnimationState(aData);
			if (!string.IsNullOrEmpty(_animationName))
				mState.SetAnimation(0, _animationName, loop);
		}

		private void Update()
		{
			if (!mValid)
				return;
			mState.Update(Time.deltaTime * timeScale);
		}
	}

	public class SkeletonGraphic : MonoBehaviour
	{
		public SkeletonDataAsset skeletonDataAsset;
		public Color color = new Color(1f, 1f, 1f, 1f);

		[NonSerialized]
		private bool mValid;
		[NonSerialized]
		private Skeleton mSkeleton;

		public Skeleton Skeleton { get { Initialize(false); return mSkeleton; } }

		public void Initialize(bool theOverwrite)
		{
			if (mValid && !theOverwrite)
				return;
			mSkeleton = new Skeleton(skeletonDataAsset != null ? skeletonDataAsset.GetSkeletonData(false) : new SkeletonData());
			mValid = true;
		}
	}
}

namespace Spine.Unity.Modules
{
	// Holder for the namespace the game imports; no member is used.
	public class SkeletonRendererCustomMaterials : MonoBehaviour
	{
	}
}
