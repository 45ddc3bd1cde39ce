using System.Runtime.CompilerServices;
using UnityEngine;
using Spine.Unity;

namespace Engine.Components.Extenstions
{
	//================================================================================
	// Временная подмена шейдера материала анимации Spine (затухание, горение...).
	// SetCustomShader ставит в слот theIndex рендерера копию исходного материала
	// с другим шейдером и возвращает её; RestoreDefaultMatterial возвращает
	// исходный материал. Исходные материалы запоминаются при первой подмене.
	public static class SkeletonAnimationEx
	{
		private class MaterialState
		{
			public Material[] Defaults;
			public Material[] Customs;
		}

		private static readonly ConditionalWeakTable<SkeletonAnimation, MaterialState> sStates = new ConditionalWeakTable<SkeletonAnimation, MaterialState>();

		//-------------------------------------------------
		public static Material SetCustomShader(this SkeletonAnimation theAnimation, int theIndex, Shader theShader)
		{
			Renderer aRenderer = GetRenderer(theAnimation);
			if (aRenderer == null || theShader == null) return null;

			MaterialState aState = GetState(theAnimation, aRenderer);
			if (theIndex < 0 || theIndex >= aState.Defaults.Length || aState.Defaults[theIndex] == null) return null;

			Material aCustom = new Material(aState.Defaults[theIndex]);
			aCustom.shader = theShader;
			aState.Customs[theIndex] = aCustom;

			Material[] aMaterials = aRenderer.materials;
			aMaterials[theIndex] = aCustom;
			aRenderer.materials = aMaterials;

			return aCustom;
		}

		public static Material GetCustomMaterial(this SkeletonAnimation theAnimation, int theIndex)
		{
			MaterialState aState;
			if (theAnimation == null || !sStates.TryGetValue(theAnimation, out aState)) return null;
			if (theIndex < 0 || theIndex >= aState.Customs.Length) return null;

			return aState.Customs[theIndex];
		}

		public static void RestoreDefaultMatterial(this SkeletonAnimation theAnimation, int theIndex)
		{
			MaterialState aState;
			if (theAnimation == null || !sStates.TryGetValue(theAnimation, out aState)) return;
			if (theIndex < 0 || theIndex >= aState.Defaults.Length || aState.Customs[theIndex] == null) return;

			aState.Customs[theIndex] = null;

			Renderer aRenderer = GetRenderer(theAnimation);
			if (aRenderer != null)
			{
				Material[] aMaterials = aRenderer.materials;
				if (theIndex < aMaterials.Length)
				{
					aMaterials[theIndex] = aState.Defaults[theIndex];
					aRenderer.materials = aMaterials;
				}
			}
		}

		//-------------------------------------------------
		private static Renderer GetRenderer(SkeletonAnimation theAnimation)
		{
			return theAnimation != null ? theAnimation.GetComponent<Renderer>() : null;
		}

		private static MaterialState GetState(SkeletonAnimation theAnimation, Renderer theRenderer)
		{
			MaterialState aState;
			if (!sStates.TryGetValue(theAnimation, out aState))
			{
				Material[] aMaterials = theRenderer.materials;
				aState = new MaterialState();
				aState.Defaults = (Material[])aMaterials.Clone();
				aState.Customs = new Material[aMaterials.Length];
				sStates.Add(theAnimation, aState);
			}
			return aState;
		}
	}
	//================================================================================
}
