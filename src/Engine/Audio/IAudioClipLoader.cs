using UnityEngine;

namespace Engine.Audio
{
	//================================================================================
	// Загрузчик звуков по имени файла
	public interface IAudioClipLoader
	{
		AudioClip Get(string theFileName);
	}
	//================================================================================
}
