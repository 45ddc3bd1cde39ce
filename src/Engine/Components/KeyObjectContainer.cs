namespace Engine.Components
{
	//================================================================================
	// Именованные ссылки на объекты (GameObject, Sprite...), заданные в инспекторе.
	public class KeyObjectContainer : KeyValueContainer<UnityEngine.Object>
	{
	}
	//================================================================================
}
