// Stand-in for UnityEngine.Transform and RectTransform (Unity engine): the hierarchy and plain stored placement;
// world position = parent position + local position, world scale = product of local scales; rotation is the local one.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform mParent;
		internal List<Transform> mChildren = new List<Transform>();
		private Vector3 mLocalPosition;
		private Vector3 mLocalScale = new Vector3(1.0f, 1.0f, 1.0f);
		private Quaternion mLocalRotation = Quaternion.identity;

		internal Transform()
		{
		}

		internal virtual void CopyFrom(Transform theSource)
		{
			mLocalPosition = theSource.mLocalPosition;
			mLocalScale = theSource.mLocalScale;
			mLocalRotation = theSource.mLocalRotation;
		}

		//--------------------------------------------------------------------
		// Placement

		public Vector3 localPosition
		{
			get { return mLocalPosition; }
			set { mLocalPosition = value; }
		}

		public Vector3 position
		{
			get
			{
				if (ReferenceEquals(mParent, null))
				{
					return mLocalPosition;
				}
				Vector3 aBase = mParent.position;
				return new Vector3(aBase.x + mLocalPosition.x, aBase.y + mLocalPosition.y, aBase.z + mLocalPosition.z);
			}
			set
			{
				if (ReferenceEquals(mParent, null))
				{
					mLocalPosition = value;
					return;
				}
				Vector3 aBase = mParent.position;
				mLocalPosition = new Vector3(value.x - aBase.x, value.y - aBase.y, value.z - aBase.z);
			}
		}

		public Vector3 localScale
		{
			get { return mLocalScale; }
			set { mLocalScale = value; }
		}

		public Vector3 lossyScale
		{
			get
			{
				if (ReferenceEquals(mParent, null))
				{
					return mLocalScale;
				}
				Vector3 aBase = mParent.lossyScale;
				return new Vector3(aBase.x * mLocalScale.x, aBase.y * mLocalScale.y, aBase.z * mLocalScale.z);
			}
		}

		public Vector3 localEulerAngles
		{
			get { return mLocalRotation.eulerAngles; }
			set { mLocalRotation = Quaternion.Euler(value); }
		}

		public Vector3 eulerAngles
		{
			get { return mLocalRotation.eulerAngles; }
			set { mLocalRotation = Quaternion.Euler(value); }
		}

		public Quaternion localRotation
		{
			get { return mLocalRotation; }
			set { mLocalRotation = value; }
		}

		public Quaternion rotation
		{
			get { return mLocalRotation; }
			set { mLocalRotation = value; }
		}

		/** The inverse of translation to position, local rotation and lossyScale. */
		public Matrix4x4 worldToLocalMatrix
		{
			get { return Matrix4x4.TRS(position, mLocalRotation, lossyScale).inverse; }
		}

		//--------------------------------------------------------------------
		// Hierarchy

		public Transform parent
		{
			get { return mParent; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform theParent)
		{
			SetParent(theParent, true);
		}

		public void SetParent(Transform theParent, bool theWorldPositionStays)
		{
			EngineHost.SetParent(this, theParent, theWorldPositionStays);
		}

		internal void Link(Transform theParent)
		{
			if (!ReferenceEquals(mParent, null))
			{
				mParent.mChildren.Remove(this);
			}
			mParent = theParent;
			if (!ReferenceEquals(theParent, null))
			{
				theParent.mChildren.Add(this);
			}
		}

		public int childCount
		{
			get { return mChildren.Count; }
		}

		public Transform GetChild(int theIndex)
		{
			return mChildren[theIndex];
		}

		/** Finds a child by name, or a descendant by a path "Child/Grandchild"; inactive ones too. */
		public Transform Find(string theName)
		{
			Transform aCurrent = this;
			foreach (string aPart in theName.Split('/'))
			{
				Transform aFound = null;
				foreach (Transform aChild in aCurrent.mChildren)
				{
					if (aChild.mGameObject.name == aPart)
					{
						aFound = aChild;
						break;
					}
				}
				if (ReferenceEquals(aFound, null))
				{
					return null;
				}
				aCurrent = aFound;
			}
			return aCurrent;
		}

		private List<Transform> Siblings
		{
			get { return ReferenceEquals(mParent, null) ? EngineHost.Roots() : mParent.mChildren; }
		}

		public int GetSiblingIndex()
		{
			return Siblings.IndexOf(this);
		}

		public void SetSiblingIndex(int theIndex)
		{
			if (ReferenceEquals(mParent, null))
			{
				return;
			}
			mParent.mChildren.Remove(this);
			mParent.mChildren.Insert(Math.Max(0, Math.Min(theIndex, mParent.mChildren.Count)), this);
		}

		public void SetAsFirstSibling()
		{
			SetSiblingIndex(0);
		}

		public void SetAsLastSibling()
		{
			SetSiblingIndex(int.MaxValue);
		}

		public IEnumerator GetEnumerator()
		{
			return mChildren.ToArray().GetEnumerator();
		}
	}

	public class RectTransform : Transform
	{
		private Vector2 mSizeDelta;
		private Vector2 mPivot = new Vector2(0.5f, 0.5f);
		private Vector2 mAnchorMin = new Vector2(0.5f, 0.5f);
		private Vector2 mAnchorMax = new Vector2(0.5f, 0.5f);

		internal RectTransform()
		{
		}

		internal override void CopyFrom(Transform theSource)
		{
			base.CopyFrom(theSource);
			RectTransform aRect = theSource as RectTransform;
			if (!ReferenceEquals(aRect, null))
			{
				mSizeDelta = aRect.mSizeDelta;
				mPivot = aRect.mPivot;
				mAnchorMin = aRect.mAnchorMin;
				mAnchorMax = aRect.mAnchorMax;
			}
		}

		/** The local position's x and y (anchors are taken at the parent's pivot). */
		public Vector2 anchoredPosition
		{
			get { return new Vector2(localPosition.x, localPosition.y); }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}

		public Vector2 sizeDelta
		{
			get { return mSizeDelta; }
			set { mSizeDelta = value; }
		}

		public Vector2 pivot
		{
			get { return mPivot; }
			set { mPivot = value; }
		}

		public Vector2 anchorMin
		{
			get { return mAnchorMin; }
			set { mAnchorMin = value; }
		}

		public Vector2 anchorMax
		{
			get { return mAnchorMax; }
			set { mAnchorMax = value; }
		}

		/** Bottom-left, top-left, top-right, bottom-right around the pivot, from sizeDelta. */
		public void GetLocalCorners(Vector3[] theCorners)
		{
			FillCorners(theCorners, new Vector3(0.0f, 0.0f, 0.0f), new Vector3(1.0f, 1.0f, 1.0f));
		}

		/** The local corners scaled by lossyScale and moved to the world position. */
		public void GetWorldCorners(Vector3[] theCorners)
		{
			FillCorners(theCorners, position, lossyScale);
		}

		private void FillCorners(Vector3[] theCorners, Vector3 theOrigin, Vector3 theScale)
		{
			float aLeft = -mPivot.x * mSizeDelta.x * theScale.x;
			float aBottom = -mPivot.y * mSizeDelta.y * theScale.y;
			float aRight = aLeft + mSizeDelta.x * theScale.x;
			float aTop = aBottom + mSizeDelta.y * theScale.y;
			theCorners[0] = new Vector3(theOrigin.x + aLeft, theOrigin.y + aBottom, theOrigin.z);
			theCorners[1] = new Vector3(theOrigin.x + aLeft, theOrigin.y + aTop, theOrigin.z);
			theCorners[2] = new Vector3(theOrigin.x + aRight, theOrigin.y + aTop, theOrigin.z);
			theCorners[3] = new Vector3(theOrigin.x + aRight, theOrigin.y + aBottom, theOrigin.z);
		}
	}
}
