namespace Engine.Components
{
	//================================================================================
	// Именованные целые числа, заданные в инспекторе; нет ключа - 0.
	public class KeyIntContainer : KeyValueContainer<int>
	{
		public int Get(string theKey)
		{
			return this[theKey];
		}
	}
	//================================================================================
}
