/*
 * Pairs each renderer's first material with the texture at the same index and zeroes its rune
 * progress; ShowRunes then tweens that progress from 0 to 1 over one second.
 */
using UnityEngine;
using DG.Tweening;

public class DecoratorPortalRunes : MonoBehaviour {
	public MeshRenderer[] rends = new MeshRenderer[2];
	public Texture[] textures = new Texture[2];

	void Awake () {
		for (int i = 0; i < rends.Length; i++) {	
			MeshRenderer rend = rends[i];
			rend.materials[0].SetTexture("_TexRune", textures[i]);
			rend.materials[0].SetFloat("_progress", 0.0f);
		}
	}

	public void ShowRunes () {
		foreach (MeshRenderer rend in rends) {			
			rend.materials[0].SetFloat("_progress", 0.0f);
			rend.materials[0].DOFloat (1.0f, "_progress", 1.0f).SetEase (Ease.InFlash);
		}
	}

}
